/*
 * Declares a delegate type that takes no arguments and returns nothing.
 */
namespace smart2_Firmware_Updater.com.callalix.util
{
	public delegate void Action();
}

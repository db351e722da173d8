/*
 * Declares an empty interface that gives implementers nothing to implement.
 */
namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command {
    interface IErase {
    }
}

/*
 * Read command passing code 0x26, the start address and the length to AbstractRead.
 */
namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command
{
    class ReadExternalFlash : AbstractRead
    {
        public ReadExternalFlash(int address, int lengthToRead)
            : base(0x26, address, lengthToRead)
        {
        }
    }
}

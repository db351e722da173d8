/*
 * Write command passing code 0x27, the target address and the data buffer to AbstractWrite.
 */
namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command
{
    class WriteExternalFlash : AbstractWrite
    {
        public WriteExternalFlash(int address, byte[] buffer)
            : base(0x27, address, buffer)
        {
        } 
    }
}

/*
 * Command sending an empty body, framed as STX STX, checksum 0x00, ETX, and ignoring any response
 * body.
 */
namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command
{
    class _Empty : Command
    {

        public override byte[] getBinary()
        {
            return new byte[0];
        }

        public override void processBinary(byte[] body)
        {
            // do nothing
        }

    }
}

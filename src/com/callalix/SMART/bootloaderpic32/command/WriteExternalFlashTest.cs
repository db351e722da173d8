/*
 * Command with a fixed seven-byte body, 0x24 and 0x01 followed by five bytes left at zero by array
 * creation; the response body is ignored.
 */
namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command
{
    class _WriteExtFlashTest : Command
    {

        public override byte[] getBinary()
        {
            var buffer = new byte[7];
            buffer[0] = 0x24; // cmd
            buffer[1] = 0x01; // flash

            return buffer;
        }

        public override void processBinary(byte[] body)
        {
            // do nothing
        }

    }
}

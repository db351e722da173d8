/*
 * One-byte reset request. Only the first reply byte is checked, and it must echo the command; no
 * status byte is read and anything after it is ignored.
 */
using smart2_Firmware_Updater.com.callalix.smart.exceptions;

namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command {
    class Reset : Command {

        public override byte[] getBinary() {
            byte[] buffer = new byte[] {
                (byte)BootCommands.RESET_SYSTEM
            };

            return buffer;
        }

        public override void processBinary(byte[] body) {
            if (body[0] != (byte)BootCommands.RESET_SYSTEM) {
                throw new FatalResponseException("Unexpected result.");
            }
        }
    }
}

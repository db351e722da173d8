/*
 * One-byte request to verify program flash. The reply is checked byte by byte: the echo must
 * match, the status must be 0 and the verify result must be 1. Each failure throws, and only the
 * status error reports its code.
 */
using smart2_Firmware_Updater.com.callalix.smart.exceptions;

namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command {
    class VerifyProgramFlash : Command {

        public override byte[] getBinary() {
            byte[] buffer = new byte[] {
                (byte)BootCommands.VERIFY_FLASH_MEMORY
            };
            return buffer;
        }

        public override void processBinary(byte[] body) {
            //Something went really wrong
            if (body[0] != (byte)BootCommands.VERIFY_FLASH_MEMORY) {
                throw new FatalResponseException("Unexpected beginning of result.");
            }

            //Command failed
            if (body[1] != 0) {
                throw new VerifyException("Verify error: " + body[1]);
            }

            //Verifying failed
            if (body[2] != 1) {
                throw new VerifyException("Verify failed");
            }
        }
    }
}

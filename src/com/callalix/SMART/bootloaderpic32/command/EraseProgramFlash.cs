/*
 * One-byte command that erases program flash. The reply must echo the command byte, and a nonzero
 * second byte raises EraseException carrying that code.
 */
using smart2_Firmware_Updater.com.callalix.smart.exceptions;

namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command {
    class EraseProgramFlash : Command, IErase {

        public override byte[] getBinary() {
            byte[] buffer = new byte[] {
                (byte)BootCommands.ERASE_PROGRAM_FLASH
            };

            return buffer;
        }

        /// <summary>
        /// The reply needs at least two bytes, since both are read.
        /// </summary>
        public override void processBinary(byte[] body) {
            if (body[0] != (byte)BootCommands.ERASE_PROGRAM_FLASH) {
                throw new FatalResponseException("Unexpected beginning of result.");
            }

            if (body[1] != 0) {
                throw new EraseException("Erase error: " + body[1]);
            }
        }
    }
}

/*
 * Erase command for a range of external memory. The 9-byte request holds the command number, then
 * the length and the start address, each as four little-endian bytes. The reply must echo the
 * command and carry status 0.
 */
using smart2_Firmware_Updater.com.callalix.smart.exceptions;

namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command {
    class EraseExternalFlash : Command, IErase {

        private int _length;
        private int _address;

        public EraseExternalFlash(int length, int address) {
            this._length = length;
            this._address = address;
        }

        /// <summary>
        /// Unlike the read and write headers, the length here takes four bytes and comes before the
        /// address. Example: length 0x1000 at address 0 gives cmd, 00 10 00 00, 00 00 00 00.
        /// </summary>
        public override byte[] getBinary() {
            byte[] buffer = new byte[] {
                (byte)BootCommands.ERASE_EXTERNAL_MEMORY,
                (byte)((_length &   0x000000ff)    ),
                (byte)((_length &   0x0000ff00) >> 8),
                (byte)((_length &   0x00ff0000) >> 16),
                (byte)((_length &   0xff000000) >> 24),
                (byte)((_address &  0x000000ff)    ),
                (byte)((_address &  0x0000ff00) >> 8),
                (byte)((_address &  0x00ff0000) >> 16),
                (byte)((_address &  0xff000000) >> 24)
            };

            return buffer;
        }

        public override void processBinary(byte[] body) {
            if (body[0] != (byte)BootCommands.ERASE_EXTERNAL_MEMORY) {
                throw new FatalResponseException("Unexpected beginning of result.");
            }

            if (body[1] != 0) {
                throw new EraseException("Erase error: " + body[1]);
            }
        }
    }
}

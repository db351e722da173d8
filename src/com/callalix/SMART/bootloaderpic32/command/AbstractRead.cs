/*
 * Base for read commands. It builds a 7-byte request of command number, 16-bit length and 32-bit
 * address, both little-endian. It parses a reply that echoes those fields, adds an error byte and
 * carries the data. Subclasses only supply the command number.
 */
using System;
using smart2_Firmware_Updater.com.callalix.smart.exceptions;

namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command {
    abstract class AbstractRead : Command {
        private int commandNumber;

        private int in_addr;
        private int in_dlen;

        private int out_addr;
        private int out_dlen;

        private byte[] out_buffer;

        /// <summary>
        /// Lengths above 1024 are rejected here, so the length always fits the two length bytes of
        /// the request.
        /// </summary>
        public AbstractRead(int commandNumber, int address, int lengthToRead) {
            if (lengthToRead > 1024) {
                throw new NotSupportedException("Buffer size >1024 not supported!");
            }

            this.commandNumber = commandNumber;

            in_addr = address;
            in_dlen = lengthToRead;
        }

        /// <summary>
        /// Example: address 0x00012345 with length 0x0100 gives the bytes cmd, 00 01, 45 23 01 00.
        /// </summary>
        public override byte[] getBinary() {
            byte[] buffer = new byte[] {
                    (byte)this.commandNumber,
                    (byte)((in_dlen & 0x000000ff)),
                    (byte)((in_dlen & 0x0000ff00) >> 8),
                    (byte)((in_addr & 0x000000ff)),
                    (byte)((in_addr & 0x0000ff00) >> 8),
                    (byte)((in_addr & 0x00ff0000) >> 16),
                    (byte)((in_addr & 0xff000000) >> 24)
                };

            return buffer;
        }

        /// <summary>
        /// Reply layout is byte 0 echo, bytes 1-2 length, bytes 3-6 address, byte 7 error, then
        /// data. A 24-byte body must therefore announce a length of 16.
        /// </summary>
        public override void processBinary(byte[] body) {
            if (body[0] != commandNumber) {
                throw new FatalResponseException("Unexpected beginning of result.");
            }

            out_dlen = 0;
            out_dlen += (body[2] & 0xff) << 8;
            out_dlen += body[1] & 0xff;

            out_addr = 0;
            out_addr += (body[6] & 0xff) << 24;
            out_addr += (body[5] & 0xff) << 16;
            out_addr += (body[4] & 0xff) << 8;
            out_addr += body[3] & 0xff;

            int error = body[7];
            if (error != 0) {
                throw new ReadException("Warning: Error occured (Error code: " + error +")");
            }

            int len = body.Length - 8;
            if (out_dlen != len) {
                throw new ReadException("Given size does not match buffer size!");
            }

            this.out_buffer = new byte[len];
            for (int i = 0; i < len; i++) {
                this.out_buffer[i] = body[8 + i];
            }
        }

        /// <summary>
        /// Until processBinary has succeeded, the result carries zeros and a null buffer.
        /// </summary>
        public override Result getResult() {
            return new Result(out_addr, out_dlen, out_buffer);
        }

    }
}

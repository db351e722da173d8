/*
 * Base for write commands. It frames a data block behind a 7-byte header of command number, 16-bit
 * length and 32-bit address, little-endian, and accepts a reply whose second byte is 0.
 */
using System;
using System.Collections.Generic;
using smart2_Firmware_Updater.com.callalix.smart.exceptions;

namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command {
    abstract class AbstractWrite : Command, IWrite {

        private int _command;

        private int _address;

        private byte[] _buffer;

        /// <summary>
        /// The 1024-byte cap keeps the length within the two header bytes. The buffer reference is
        /// stored, not copied, so later changes to the array alter the frame.
        /// </summary>
        public AbstractWrite(int commandNumber, int address, byte[] buffer) {
            if (buffer.Length > 1024) {
                throw new NotSupportedException("Buffer size >1024 not supported");
            }

            this._command = commandNumber;
            this._address = address;
            this._buffer = buffer;
        }

        public override byte[] getBinary() {
            // Example: 16 bytes at address 0x00010000 produce 23 bytes: cmd, 10 00, 00 00 01 00,
            // then the data.
            byte[] body = new byte[7 + this._buffer.Length];
            body[0] = (byte)this._command;
            body[1] = (byte)((_buffer.Length & 0x000000ff));
            body[2] = (byte)((_buffer.Length & 0x0000ff00) >> 8);
            body[3] = (byte)((_address & 0x000000ff));
            body[4] = (byte)((_address & 0x0000ff00) >> 8);
            body[5] = (byte)((_address & 0x00ff0000) >> 16);
            body[6] = (byte)((_address & 0xff000000) >> 24);

            this._buffer.CopyTo(body, 7);
            return body;
        }

        public override void processBinary(byte[] body) {
            if (body[0] != (byte)this._command) {
                throw new FatalResponseException("Unexpected beginning of result.");
            }

            if (body[1] != 0) {
                throw new WriteException("Write error: " + body[1]);
            }
        }
    }
}

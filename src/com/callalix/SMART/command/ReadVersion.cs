/*
 * Version query that sends the two bytes 0x00, 0x02. It takes the major number from reply byte 3
 * and the minor from reply byte 2.
 */
using System;
using smart2_Firmware_Updater.com.callalix.smart.exceptions;

namespace smart2_Firmware_Updater.com.callalix.smart.command {
    class ReadVersion : Command {

        private Version _v;

        public override byte[] getBinary() {
            int[] body = { 0x00, 0x02 };

            byte[] buffer = new byte[body.Length];
            for (int i = 0; i < body.Length; i++) {
                buffer[i] = (byte)body[i];
            }

            return buffer;
        }

        public override void processBinary(byte[] body) {
            // A reply shorter than four bytes throws inside the try, and any such failure is
            // turned into FatalResponseException.
            try {
                this._v = new Version();
                this._v.major = body[3];
                this._v.minor = body[2];
            } catch {
                //sth. went wrong
                throw new FatalResponseException("Unexpected result.");
            }
        }

        /// <summary>
        /// Null until processBinary has run.
        /// </summary>
        public Version getVersion() {
            return this._v;
        }

        public class Version {
            public int major;
            public int minor;
        }
    }
}

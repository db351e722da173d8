/*
 * Probe for smart2 devices: a version request framed by two 15s, a CRC and a 4, with two accepted
 * replies.
 */
using System.Collections.Generic;

namespace smart2_Firmware_Updater.com.callalix.rs232.autocom {
    class smart2 : ICOMMagic {
        #region ICOMMagic Members

        /// <summary>
        /// The CRC is the two's complement of the bytes between the 15s and itself: 0 + 2 = 2,
        /// which gives 0xFE.
        /// </summary>
        public int[] getMagicRequest() {
            return new int[] {
                15, 15, //SOH, SOH
                0,      //MID
                2,      //CID
                0xFE,   //CRC
                4       //EOT
            };
        }

        /// <summary>
        /// The same rule applies here: 0+2+1+2 = 5 gives 0xFB, and 0+2+1+100 = 103 gives 0x99. The
        /// two replies differ only in 2 versus 100, the same values FirmwareUpdateBroker accepts as
        /// major versions.
        /// </summary>
        public List<int[]> getMagicResponse() {
            return new List<int[]>() {
                    new int[] {
                        15, 15,
                        0,
                        2,
                        1,2,
                        0xFB,
                        4
                    },
                    new int[] {
                        15, 15,
                        0,
                        2,
                        1,100,
                        0x99,
                        4
                    }
                };
        }

        #endregion
    }
}

/*
 * Tests IntelHEX32 on addresses from extended linear address records, and on its errors for a bad
 * checksum, data after end of file, and an unsupported record type.
 */
using System;
using System.IO;
using smart2_Firmware_Updater.com.callalix.smart.exceptions;
using smart2_Firmware_Updater.com.callalix.util;
using Xunit;

namespace smart2_Firmware_Updater.Tests {
    public class IntelHEX32Test {
        [Fact]
        public void ExtendedLinearAddressMovesTheFollowingLines() {
            IntelHEX32 hex = new IntelHEX32(File.ReadAllText("data/firmware.hex"));

            Assert.Equal(0x000010, hex._list[1]._address);
            // 0x1000100 is the upper 16 bits 0x0100, from an extended linear address record, plus
            // the record's own offset 0x0100.
            Assert.Equal(0x1000100, hex._list[3]._address);
            Assert.Equal(0x1D005000, hex._list[4]._address);
            Assert.Equal(new byte[] { 0xDE, 0xAD, 0xBE, 0xEF }, hex._list[3]._data);
        }

        [Fact]
        public void BrokenFilesAreRefused() {
            // This record's bytes sum to 0x33D, so its checksum must be 0xC3. C4 fails, while the
            // next case uses C3, so only the end-of-file rule can refuse it.
            Assert.Throws<ChecksumException>(() => new IntelHEX32(":04010000DEADBEEFC4\r\n"));
            Exception e = Assert.Throws<Exception>(() => new IntelHEX32(":00000001FF\r\n:04010000DEADBEEFC3\r\n"));
            Assert.Equal("End of file was announced but is not.", e.Message);
            e = Assert.Throws<Exception>(() => new IntelHEX32(":020000030200F9\r\n"));
            Assert.Equal("Unknown record type: 3", e.Message);
        }
    }
}

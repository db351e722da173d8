/*
 * Tests Commander's framing against the shared Device fixture. Escaped bytes must survive a write
 * and a read-back. A request nobody answers must time out. Answers with a bad checksum must be
 * refused once the retries are used up.
 */
using System;
using smart2_Firmware_Updater.com.callalix.rs232;
using smart2_Firmware_Updater.com.callalix.smart;
using smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command;
using smart2_Firmware_Updater.com.callalix.smart.command;
using smart2_Firmware_Updater.com.callalix.smart.exceptions;
using Xunit;

namespace smart2_Firmware_Updater.Tests {
    [Collection("device")]
    public class CommanderTest {
        readonly Device device;

        public CommanderTest(Device device) {
            this.device = device;
        }

        [Fact]
        public void SpecialBytesArriveAndComeBackIntact() {
            IRS232 rs = new RS232NET();
            rs.OpenCOM(Device.PORT, 115200);
            Commander cmd = new Commander(rs);
            // a DLE right before each special byte; the last byte makes the read answer's checksum a DLE
            byte[] data = { 0x05, 0x0F, 0x05, 0x04, 0x05, 0x05, 0xA6 };

            cmd.Execute(new WriteExternalFlash(0x100, data));

            Assert.Equal(data, cmd.Execute(new ReadExternalFlash(0x100, data.Length)).getResult().buffer);
            rs.CloseCOM();
        }

        [Fact]
        public void NoAnswerTimesOutAndAWrongChecksumIsRefused() {
            Commander cmd = new Commander(device.programEnd);

            // Nothing reads or answers on the device end of the bare pair, so this request goes
            // unanswered.
            Assert.Throws<TimeoutException>(() => cmd.Execute(new ReadVersion(), 300, false));

            for (int i = 0; i < 3; i++) { // the first try and two more
                // The body 00 02 01 02 sums to 5, so a good checksum would be 0xFB; 0xFA leaves
                // the frame's sum at 0xFF instead of 0.
                device.deviceEnd.WriteBytes(new int[] { 0x0F, 0x0F, 0x00, 0x02, 0x01, 0x02, 0xFA, 0x04 });
            }
            Assert.Throws<ChecksumException>(() => cmd.Execute(new ReadVersion(), 5000, false));
        }
    }
}

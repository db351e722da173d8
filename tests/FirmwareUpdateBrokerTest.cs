/*
 * Drives FirmwareUpdateBroker over the bare pty pair. Each ReadVersion answer is written ahead of
 * time on the device end and waits in the pty until the broker asks. The tests check which update
 * each major version gets, and that PerformUpdate reads the version again and refuses one it
 * cannot handle.
 */
using System;
using smart2_Firmware_Updater.com.callalix.smart;
using smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32;
using smart2_Firmware_Updater.com.callalix.util;
using Xunit;

namespace smart2_Firmware_Updater.Tests {
    [Collection("device")]
    public class FirmwareUpdateBrokerTest {
        readonly Device device;
        readonly FirmwareUpdateBroker broker;

        public FirmwareUpdateBrokerTest(Device device) {
            this.device = device;
            this.broker = new FirmwareUpdateBroker(new Commander(device.programEnd));
        }

        IFirmwareUpdate UpdateForVersion(int major) {
            // Answers version major.1; the minor byte 0x01 is sent before the major one.
            device.Answer(0x00, 0x02, 0x01, major);
            return broker.GetFirmwareUpdate();
        }

        [Fact]
        public void ChoosesTheUpdateByVersion() {
            Assert.IsType<FirmwareUpdate>(UpdateForVersion(2));
            Assert.IsType<FirmwareUpdate>(UpdateForVersion(100));
            Assert.Equal("smart1", Assert.Throws<NotImplementedException>(() => UpdateForVersion(0)).Message);
            // Assert.Throws demands the exact type, so a subclass of Exception thrown here would
            // fail the test.
            Assert.StartsWith("No device recognized", Assert.Throws<Exception>(() => UpdateForVersion(7)).Message);
        }

        [Fact]
        public void PerformUpdateRefusesADeviceNeitherAtVersion2NorInBootloaderMode() {
            IFirmwareUpdate fw = UpdateForVersion(2);
            device.Answer(0x00, 0x02, 0x01, 7);

            Exception e = Assert.Throws<Exception>(() => fw.PerformUpdate(new IntelHEX32(":00000001FF")));

            Assert.Equal("Wrong smart2 Version: 7", e.Message);
        }
    }
}

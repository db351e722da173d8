using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using smart2_Firmware_Updater.com.callalix.rs232;
using smart2_Firmware_Updater.com.callalix.rs232.autocom;
using smart2_Firmware_Updater.com.callalix.smart;
using smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32;
using smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command;
using smart2_Firmware_Updater.com.callalix.smart.command;
using smart2_Firmware_Updater.com.callalix.util;
using Xunit;

namespace smart2_Firmware_Updater.Tests {
    [Collection("device")]
    public class UpdateTest {
        readonly IntelHEX32 hex = new IntelHEX32(File.ReadAllText("data/firmware.hex"));

        [Fact]
        public void UpdatesTheDeviceItFindsByItself() {
            RS232NET rs = new RS232NET();
            String port = rs.FindCOMAutoPort(115200, new smart2());
            Assert.Equal(Device.PORT, port);
            rs.OpenCOM(port, 115200);
            Commander cmd = new Commander(rs);

            IFirmwareUpdate fw = new FirmwareUpdateBroker(cmd).GetFirmwareUpdate();
            fw.PerformUpdate(hex);

            Assert.True(fw.UpdateHasCompleted());
            Assert.Equal("Done", fw.GetOverallStatus().getStatus());
            Assert.Equal(fw.GetOverallStatus().getMaximum(), fw.GetOverallStatus().getCurrent());
            Assert.Equal(fw.GetCurrentStepStatus().getMaximum(), fw.GetCurrentStepStatus().getCurrent());
            foreach (IntelHEX32.Entry e in hex._list) {
                // Addresses from 0x1D005000 up are program flash. From 0x1000000 up they are
                // external EEPROM with that base taken off, so 0x1000100 reads EEPROM address
                // 0x100. Lower ones are external flash. The program flash test must come first,
                // since its range also passes the EEPROM test.
                Command read = e._address >= 0x1D005000 ? new ReadProgramFlash(e._address, e._data.Length)
                    : e._address >= 0x1000000 ? (Command)new ReadExternalEEPROM(e._address - 0x1000000, e._data.Length)
                    : new ReadExternalFlash(e._address, e._data.Length);
                Assert.Equal(e._data, cmd.Execute(read).getResult().buffer);
            }
            rs.CloseCOM();
        }

        [Fact]
        public void FindsTheDevicePastPortsThatHangUpOrAnswerSomethingElse() {
            // COM1's far end reads six bytes and then exits; COM2 gets an endless stream of lines
            // from yes.
            Process hangsUp = Process.Start("socat", "PTY,link=COM1,raw,echo=0 \"SYSTEM:head -c 6 >/dev/null\"");
            Process talks = Process.Start("socat", "PTY,link=COM2,raw,echo=0 SYSTEM:yes");
            while (!File.Exists("COM1") || !File.Exists("COM2")) {
                Thread.Sleep(100);
            }
            Object unhandled = null;
            // Records any exception that reaches AppDomain.UnhandledException while the port
            // search runs.
            UnhandledExceptionEventHandler onUnhandled = (sender, e) => unhandled = e.ExceptionObject;
            AppDomain.CurrentDomain.UnhandledException += onUnhandled;
            try {
                Assert.Equal(Device.PORT, new RS232NET().FindCOMAutoPort(115200, new smart2()));
                Assert.Null(unhandled);
            } finally {
                AppDomain.CurrentDomain.UnhandledException -= onUnhandled;
                foreach (Process p in new Process[] { hangsUp, talks }) {
                    Process.Start("kill", "-TERM " + p.Id).WaitForExit();
                    p.WaitForExit();
                }
            }
        }

        [Fact]
        public void UpdatesADeviceAlreadyInBootloaderMode() {
            RS232NET rs = new RS232NET();
            rs.OpenCOM(Device.PORT, 115200);
            // Reset puts the device into bootloader mode, which reports major version 100 and is
            // found again by auto-detection; after the update it reports 2 again.
            new Commander(rs).Execute(new Reset());
            rs.CloseCOM();
            rs.OpenCOM(rs.FindCOMAutoPort(115200, new smart2()), 115200);
            Commander cmd = new Commander(rs);
            Assert.Equal(100, ((ReadVersion)cmd.Execute(new ReadVersion())).getVersion().major);

            IFirmwareUpdate fw = new FirmwareUpdateBroker(cmd).GetFirmwareUpdate();
            fw.PerformUpdate(hex);

            Assert.True(fw.UpdateHasCompleted());
            Assert.Equal(2, ((ReadVersion)cmd.Execute(new ReadVersion())).getVersion().major);
            rs.CloseCOM();
        }

        [Fact]
        public void UpdatesTheDeviceOnThePortTheUserChose() {
            // The full path is needed because COM7 is a link in the working folder, not a system
            // port name.
            SerialPort sp = new SerialPort(Path.GetFullPath(Device.PORT), 115200, Parity.None, 8, StopBits.One);
            IRS232 rs = new RS232NET(sp);
            rs.ReOpen();
            Commander cmd = new Commander(rs);
            // Polls ReadVersion with a timeout of 100 until the device answers; after 68 failed
            // tries the TimeoutException passes through.
            Retry.When<TimeoutException>(67, 50, delegate {
                cmd.Execute(new ReadVersion(), 100, false);
            });

            IFirmwareUpdate fw = new FirmwareUpdateBroker(cmd).GetFirmwareUpdate();
            fw.PerformUpdate(hex);

            Assert.True(fw.UpdateHasCompleted());
            rs.CloseCOM();
        }

        [Fact]
        public void DoFirmwareUpdateErasesAndWritesEveryLineToProgramFlash() {
            IRS232 rs = new RS232NET();
            rs.OpenCOM(Device.PORT, 115200);
            Commander cmd = new Commander(rs);
            FirmwareUpdate fw = (FirmwareUpdate)new FirmwareUpdateBroker(cmd).GetFirmwareUpdate();
            List<String> statuses = new List<String>();
            fw.OnStatus += status => statuses.Add(status.getStatus());
            // These bytes are ones the hex file leaves unwritten, so reading back 0xFF shows
            // doFirmwareUpdate erased program flash and did not just write over it.
            cmd.Execute(new WriteProgramFlash(0x1D07F000, new byte[] { 1, 2 }));

            fw.doFirmwareUpdate(File.ReadAllText("data/firmware.hex"));

            Assert.Equal(new byte[] { 0xFF, 0xFF }, cmd.Execute(new ReadProgramFlash(0x1D07F000, 2)).getResult().buffer);
            // Unlike the PerformUpdate read-back, every line here is read from program flash,
            // whatever its address.
            foreach (IntelHEX32.Entry e in hex._list) {
                Assert.Equal(e._data, cmd.Execute(new ReadProgramFlash(e._address, e._data.Length)).getResult().buffer);
            }
            Assert.Equal("Firmware successfully updated", statuses[statuses.Count - 1]);
            rs.CloseCOM();
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using smart2_Firmware_Updater.com.callalix.rs232;
using Xunit;

namespace smart2_Firmware_Updater.Tests {
    // Test helper: runs the smart2 device stand-in (stubs/start) with its port linked as COM7 in the
    // current folder, where FindCOMAutoPort looks, and a bare pty pair, both ends open, on whose
    // device end a test writes the device's answers itself.
    [CollectionDefinition("device")]
    public class Device : IDisposable, ICollectionFixture<Device> {
        public const String PORT = "COM7";
        internal readonly IRS232 programEnd = new RS232NET();
        internal readonly IRS232 deviceEnd = new RS232NET();
        readonly String dir;
        readonly Process standIn;
        readonly Process pair;

        public Device() {
            dir = Path.Combine(Path.GetTempPath(), "smart2-tests-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dir);
            String program = Path.Combine(dir, "program");
            String device = Path.Combine(dir, "device");
            // raw and echo=0 stop the ptys from rewriting or echoing bytes, so frames pass through
            // unchanged.
            pair = Process.Start("socat", "PTY,link=" + program + ",raw,echo=0 PTY,link=" + device + ",raw,echo=0");

            ManualResetEvent ready = new ManualResetEvent(false);
            String start = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/start");
            standIn = new Process();
            standIn.StartInfo = new ProcessStartInfo("bash", Path.GetFullPath(start) + " " + PORT) {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Environment.CurrentDirectory
            };
            standIn.OutputDataReceived += (sender, e) => {
                if (e.Data != null && e.Data.Contains("ready")) {
                    ready.Set();
                }
            };
            standIn.Start();
            standIn.BeginOutputReadLine();
            // After 180 seconds without the ready line this throws a TimeoutException, and the
            // fixture, with every test in the collection, fails.
            if (!ready.WaitOne(180000)) {
                throw new TimeoutException("The device stand-in did not start.");
            }
            while (!File.Exists(program) || !File.Exists(device)) {
                Thread.Sleep(100);
            }
            programEnd.OpenCOM(program, 115200);
            deviceEnd.OpenCOM(device, 115200);
        }

        // writes a frame whose body holds no STX, ETX or DLE; the checksum is added
        public void Answer(params int[] body) {
            int sum = 0;
            List<int> frame = new List<int> { 0x0F, 0x0F };
            foreach (int b in body) {
                frame.Add(b);
                sum += b;
            }
            frame.Add(-sum & 0xFF);
            frame.Add(0x04);
            deviceEnd.WriteBytes(frame.ToArray());
        }

        public void Dispose() {
            programEnd.CloseCOM();
            deviceEnd.CloseCOM();
            foreach (Process p in new Process[] { standIn, pair }) {
                Process.Start("kill", "-TERM " + p.Id).WaitForExit();
                p.WaitForExit();
            }
            Directory.Delete(dir, true);
        }
    }
}

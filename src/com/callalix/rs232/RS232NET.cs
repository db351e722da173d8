/*
 * Serial-port wrapper built on System.IO.Ports.SerialPort. It stores the port settings so ReOpen
 * can rebuild the port, and it converts between int arrays and bytes. It also scans COM1 to COM99
 * for a device that answers a given probe. For each port the scan writes the probe and waits for
 * the reply on worker threads with timeouts, then closes the port before moving on or returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO.Ports;
using System.Threading;
using smart2_Firmware_Updater.com.callalix.rs232.autocom;

namespace smart2_Firmware_Updater.com.callalix.rs232 {
    class RS232NET : IRS232 {
        private String _comport = null;
        private int _baudrate;
        private Parity _parity;
        private int _databits;
        private StopBits _stopbits;

        /// <summary>
        /// Each OpenCOM and ReOpen call replaces this instance; the read and write methods always
        /// act on the current one.
        /// </summary>
        private SerialPort _sp = new SerialPort();

        public RS232NET() {
        }

        public RS232NET(SerialPort sp) {
            _sp = sp;
            _comport = sp.PortName;
            _baudrate = sp.BaudRate;
            _parity = sp.Parity;
            _databits = sp.DataBits;
            _stopbits = sp.StopBits;
        }

        #region IRS232 Members

        public void OpenCOM(int comport, int baudrate) {
            OpenCOM("COM" + comport.ToString(), baudrate);
        }


        /// <summary>
        /// Uses 8 data bits, no parity and one stop bit. Open throws if the port cannot be opened,
        /// and FindCOMAutoPort relies on that to skip ports.
        /// </summary>
        public void OpenCOM(String comport, int baudrate) {
            _comport = comport;
            _baudrate = baudrate;
            _parity = Parity.None;
            _databits = 8;
            _stopbits = StopBits.One;

            _sp = new SerialPort(this._comport, this._baudrate, this._parity, this._databits, this._stopbits);
            _sp.Open();
        }

        /// <summary>
        /// Rebuilds the port from the stored settings, so OpenCOM or the SerialPort constructor
        /// must have filled them first. The 500 ms pause sits between disposing the old port and
        /// opening the new one.
        /// </summary>
        public void ReOpen() {
            if (_sp.IsOpen)
                _sp.Close();
            _sp.Dispose();

            Thread.Sleep(500);

            _sp = new SerialPort(this._comport, this._baudrate, this._parity, this._databits, this._stopbits);
            _sp.Open();
        }

        public void CloseCOM() {
            _sp.Close();
        }

        public String FindCOMAutoPort(int baudrate, ICOMMagic device) {
            for (int comport = 1; comport < 100; comport++) {
                try {
                    Log("Trying Open COM " + comport);
                    this.OpenCOM(comport, baudrate);
                } catch {
                    Log("Failed");
                    continue;
                }
                Log("Success");

                Thread.Sleep(500);

                ThreadStart tStart1 = () => {
                    try {
                        Log("Send Magic Request");
                        this.WriteBytes(device.getMagicRequest());
                    } catch (Exception) {
                        Log("Failed");
                    }
                };
                Thread t1 = new Thread(tStart1);
                t1.Start();
                // If the write has not finished within 2 seconds, the worker is interrupted and
                // awaited until it stops. Only then is the port closed, so the worker does not
                // outlive the port it writes to.
                if (!t1.Join(2000)) {
                    t1.Interrupt();
                    while (t1.ThreadState != ThreadState.Stopped) {
                        Thread.Sleep(100);
                    }
                    CloseCOM();
                    continue;
                }
                Log("Success");

                int[] response = null;
                ThreadStart tStart2 = () => {
                    try {
                        Log("Read Magic Response");
                        // Polls every 500 ms until a full reply is buffered, using the length of
                        // the first accepted reply; for smart2 both accepted replies are 8 values
                        // long.
                        while (this.ReadBytesAvailable() < device.getMagicResponse()[0].Length) {
                            Thread.Sleep(500);
                        }
                        response = this.ReadBytes(device.getMagicResponse()[0].Length);
                    } catch (Exception) {
                        Log("Failed");
                    }
                };
                Thread t2 = new Thread(tStart2);
                t2.Start();
                // The 3-second limit includes the polling, so a device that stays silent ends here
                // and the next port is tried.
                if (!t2.Join(3000)) {
                    t2.Interrupt();
                    while (t2.ThreadState != ThreadState.Stopped) {
                        Thread.Sleep(100);
                    }
                    CloseCOM();
                    continue;
                }
                // response stays null when the read worker failed; otherwise it must equal one
                // accepted reply element by element.
                if (response == null || !device.getMagicResponse().Exists(magic => magic.SequenceEqual(response))) {
                    Log("Failed");
                    CloseCOM();
                    continue;
                }
                Log("Success");

                Log("Found COM on Port " + comport);
                // The port is closed before returning, so the caller has to open it again by name.
                CloseCOM();
                return "COM" + comport;
            }
            throw new DeviceNotFoundException();
        }

        public void WriteByte(int b) {
            this.WriteBytes(new int[] { b });
        }

        /// <summary>
        /// Each int is cut to its low 8 bits: 0xFE stays 254 and 256 becomes 0.
        /// </summary>
        public void WriteBytes(int[] b) {
            byte[] buffer = new byte[b.Length];
            for (int i = 0; i < b.Length; i++) {
                buffer[i] = (byte)b[i];
            }
            _sp.Write(buffer, 0, buffer.Length);
        }

        public int ReadByte() {
            return this.ReadBytes(1)[0];
        }

        /// <summary>
        /// Bytes are widened to ints from 0 to 255, so they compare directly with the int arrays
        /// from ICOMMagic.
        /// </summary>
        public int[] ReadBytes(int len) {
            byte[] tmp = new byte[len];
            int[] result = new int[len];
            _sp.Read(tmp, 0, len);
            tmp.CopyTo(result, 0);
            return result;
        }

        public int ReadBytesAvailable() {
            return this._sp.BytesToRead;
        }

        #endregion

        /// <summary>
        /// Empty body, so every log message is discarded.
        /// </summary>
        private void Log(String message) {
        }
    }
}

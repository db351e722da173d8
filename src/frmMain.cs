/*
 * Runs a firmware update behind a small WinForms window. Two seconds after loading, the UI thread
 * opens a serial port, found automatically or chosen in a dialog, probes a manually chosen port
 * with ReadVersion, and asks FirmwareUpdateBroker for an update object. A background thread runs
 * PerformUpdate on the file named by Program._updateFileString while a second thread polls its
 * status every 200 ms and pushes it to the two progress bars through Invoke. Exceptions go to
 * handleException, which shows a message box and exits the process.
 */
using smart2_Firmware_Updater.com.callalix.rs232;
using smart2_Firmware_Updater.com.callalix.rs232.autocom;
using smart2_Firmware_Updater.com.callalix.smart;
using smart2_Firmware_Updater.com.callalix.smart.command;
using smart2_Firmware_Updater.com.callalix.smart.exceptions;
using smart2_Firmware_Updater.com.callalix.util;
using smart2_Firmware_Updater.com.callalix.util.exceptions;
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using Action = smart2_Firmware_Updater.com.callalix.util.Action;

namespace smart2_Firmware_Updater
{
    public partial class frmMain : Form
    {

        /// <summary>
        /// Statuses shown by the timer tick, accessed through the locked properties below.
        /// </summary>
        private FirmwareUpdateStatus _statOverall;
        private FirmwareUpdateStatus _statCurrent;
        /// <summary>
        /// Static, so it guards against a second performFirmwareUpdate run in any instance; only
        /// updateDone clears it.
        /// </summary>
        static private bool _updateInProgress = false;

        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            var execName = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
            // Example: an executable named updater gives "[updater] Callalix smart - Firmware
            // Update [v" plus ProductVersion plus "]".
            Text = "[" + execName + "] " + Text + " [v" + Application.ProductVersion + "]";

            updateProgressbar(pbOverall, lblOverall, new FirmwareUpdateStatus().setUndefined().setStatus("Starting Firmware Update ..."));
            updateProgressbar(pbCurrent, lblCurrent, new FirmwareUpdateStatus().setUndefined().setStatus("Looking for COM port"));

            // delay starting of FW update by some ms to enable correct marquee progressbar rendering...
            Thread t = new Thread(new ThreadStart(delegate {
                // The wait runs on a worker so the UI thread stays free to paint; Invoke then
                // starts the update on the UI thread, where the COM dialog and connection probe
                // run.
                Thread.Sleep(2000);
                this.Invoke(new Action(delegate {
                    startFirmwareUpdate();
                }));
            }));
            t.Start();
        }

        private FirmwareUpdateStatus statOverall
        {
            get
            {
                lock (this)
                {
                    return _statOverall;
                }
            }
            set
            {
                lock (this)
                {
                    _statOverall = value;
                }
            }
        }

        private FirmwareUpdateStatus statCurrent
        {
            get
            {
                lock (this)
                {
                    return _statCurrent;
                }
            }
            set
            {
                lock (this)
                {
                    _statCurrent = value;
                }
            }
        }

        private void handleException(Exception e)
        {
            // When called off the UI thread, as from tBack, this re-enters through Invoke so the
            // message boxes are shown on the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(delegate {
                    handleException(e);
                }));
            }

            // Each case shows a message box and then calls Environment.Exit: code 1 for errors, 2
            // for user abort. ChecksumException reuses the timeout text.
            TypeSwitch.Do(e,
                TypeSwitch.Case<DeviceNotFoundException>(delegate() {
                    MessageBoxError(
                        "Callalix smart could not be found. Please check:" + Environment.NewLine +
                        Environment.NewLine +
                        "1. Cable connection (smart is connected to *female* RS232 / USB socket)" + Environment.NewLine +
                        "2. smart shows 'About' screen or is already in 'Bootloader' mode (black screen)" + Environment.NewLine +
                        Environment.NewLine +
                        "The application will close after pressing OK."
                    );
                    Environment.Exit(1);
                }),
                TypeSwitch.Case<TimeoutException>(delegate() {
                    MessageBoxError(
                        "Connection to smart lost (timeout)." + Environment.NewLine +
                        "Please check cable connection and restart the update program." + Environment.NewLine +
                        Environment.NewLine +
                        "The application will close after pressing OK."
                    );
                    Environment.Exit(1);
                }),
                TypeSwitch.Case<ChecksumException>(delegate() {
                    MessageBoxError(
                        "Connection to smart lost (timeout)." + Environment.NewLine +
                        "Please check cable connection and restart the update program." + Environment.NewLine +
                        Environment.NewLine +
                        "The application will close after pressing OK."
                    );
                    Environment.Exit(1);
                }),
                TypeSwitch.Case<UserAbortedException>(delegate() {
                    MessageBoxSuccess("Program is now exiting.");
                    Environment.Exit(2);
                }),
                TypeSwitch.Default(delegate {
                    var msg = 
                        "There occured a fatal error." + Environment.NewLine +
                        "Please restart the firmware update program." + Environment.NewLine +
                        Environment.NewLine +
                        "The application will close after pressing OK."
                    ;
                    // Appends the exception message as details only when it is not empty.
                    if (e.Message != "") {
                        msg += Environment.NewLine + Environment.NewLine;
                        msg += "Details: " + Environment.NewLine;
                        msg += e.Message;
                    }

                    MessageBoxError(msg);
                    Environment.Exit(1);
                })
            );
        }

        private void startFirmwareUpdate()
        {
            try
            {
                // Catches failures during port setup and the connection probe; exceptions inside
                // tBack are handled in that thread.
                performFirmwareUpdate();
            }
            catch (Exception e)
            {
                handleException(e);
            }
        }

        private void performFirmwareUpdate()
        {
            // A repeated call returns without doing anything while the flag is set.
            if (_updateInProgress)
            {
                return;
            }
            _updateInProgress = true;

            IRS232 rs = new RS232NET();

            if (Program._useAutoCom)
            {
                String autocom = rs.FindCOMAutoPort(115200, new smart2());
                rs.OpenCOM(autocom, 115200);
            }
            else
            {
                // Manual path: 115200 baud, 8 data bits, no parity, one stop bit, set on the
                // SerialPort the dialog configures.
                SerialPort sp = new SerialPort();
                sp.BaudRate = 115200;
                sp.Parity = Parity.None;
                sp.DataBits = 8;
                sp.StopBits = StopBits.One;

                Form dlg = new frmChooseCOM(sp);
                // Shows the dialog again as long as it closes with Abort; Cancel becomes
                // UserAbortedException and any other result continues.
                while (dlg.ShowDialog() == DialogResult.Abort)
                {
                }

                if (dlg.DialogResult == DialogResult.Cancel)
                {
                    throw new UserAbortedException();
                }

                // Replaces the first RS232NET with one built on the chosen port; ReOpen opens it.
                rs = new RS232NET(sp);
                rs.ReOpen();

            }

            var cmd = new Commander(rs);

            // Connection probe, only for a manually chosen port.
            if (!Program._useAutoCom)
            {

                // Up to two rounds. Each passes 67 and 50 to Retry.When around a ReadVersion with
                // a 100 ms limit and autoRetry off, so Execute neither reopens the port nor
                // retries itself. A FatalResponseException reopens the port and starts the next
                // round; success breaks out, and other exceptions propagate to
                // startFirmwareUpdate.
                int tries = 2;
                for (; tries > 0; tries--)
                {
                    try
                    {
                        Retry.When<TimeoutException>(67, 50, delegate {
                            cmd.Execute(new ReadVersion(), 100, false);
                        });
                    }
                    catch (FatalResponseException)
                    {
                        rs.ReOpen();
                        continue;
                    }
                    break;
                }
                // tries is 0 only when both rounds ended in FatalResponseException.
                if (tries <= 0)
                {
                    throw new Exception("Could not connect to smart.");
                }
            }

            var broker = new FirmwareUpdateBroker(cmd);
            // The update object is shared by tBack, which runs it, and tFront, which polls it.
            var fwupdt = broker.GetFirmwareUpdate();

            var tBack = new Thread(new ThreadStart(delegate {
                try
                {
                    // Runs the whole update on this thread so the UI stays responsive; errors go
                    // through handleException, which switches to the UI thread.
                    fwupdt.PerformUpdate(new IntelHEX32(Program._updateFileString));
                }
                catch (Exception e)
                {
                    handleException(e);
                }
            }));

            var tFront = new Thread(new ThreadStart(delegate {
                // Polls every 200 ms; Invoke waits until the UI thread has applied both statuses
                // before the next sleep.
                while (!fwupdt.UpdateHasCompleted())
                {
                    this.Invoke(new Action(delegate {
                        updateProgressbar(pbOverall, lblOverall, fwupdt.GetOverallStatus());
                        updateProgressbar(pbCurrent, lblCurrent, fwupdt.GetCurrentStepStatus());
                    }));
                    Thread.Sleep(200);
                }
                // The port closes once completion is reported, before the last refresh.
                rs.CloseCOM();
                this.Invoke(new Action(delegate {
                    // once at the end update the progress bar again to avoid the case where
                    // the progressbar was not updated as no fw update function
                    // call did happen within the last 200 ms
                    updateProgressbar(pbOverall, lblOverall, fwupdt.GetOverallStatus());
                    updateProgressbar(pbCurrent, lblCurrent, fwupdt.GetCurrentStepStatus());
                    updateDone();
                }));
            }));

            tBack.Start();
            tFront.Start();
        }

        private void tmrObserveUpdate_Tick(object sender, EventArgs e)
        {
            updateProgressbar(pbOverall, lblOverall, statOverall);
            updateProgressbar(pbCurrent, lblCurrent, statCurrent);
        }

        private void updateProgressbar(ProgressBar pb, Label lbl, FirmwareUpdateStatus stat)
        {
            lbl.Text = stat.getStatus();

            // special case undefined state:
            //  set progress bar to undefined (marquee)
            if (stat.getMaximum() == 0)
            {
                pb.Style = ProgressBarStyle.Marquee;
                return;
            }

            pb.Style = ProgressBarStyle.Blocks;
            // Maximum is set before Value because WinForms throws if Value lies outside
            // Minimum..Maximum. Example: maximum 200 and current 50 fill a quarter of the bar with
            // the default Minimum of 0.
            pb.Maximum = stat.getMaximum();
            pb.Value = stat.getCurrent();
        }

        private void updateDone()
        {
            MessageBoxSuccess("Firmware update successfully performed!");
            // Runs on the UI thread via tFront's Invoke and clears the guard flag.
            _updateInProgress = false;
        }

        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Ends the process with code 0, which also stops tBack and tFront; they are foreground
            // threads and would otherwise keep it alive.
            Environment.Exit(0);
        }

        /// <summary>
        /// Both message box helpers share the caption and differ only in icon.
        /// </summary>
        private void MessageBoxError(string message) {
            MessageBox.Show(
                message,
                "smart Firmware Update",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error
            );
        }
        
        private void MessageBoxSuccess(string message) {
            MessageBox.Show(
                message,
                "smart Firmware Update",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information
            );
        }

    }

}

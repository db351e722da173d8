/*
 * Dialog that lists the system's COM port names and tests the chosen one on a caller-supplied,
 * closed SerialPort. OK opens and closes that port, leaves its PortName set, and reports OK or
 * Abort through DialogResult.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;

namespace smart2_Firmware_Updater {
    public partial class frmChooseCOM : Form {
        protected SerialPort _rs = null;

        public String _chosenCOMPort = null;

        public frmChooseCOM(SerialPort rs) {
            this._rs = rs;
            // Checked before InitializeComponent, so an open port fails construction before any
            // control exists.
            if (_rs.IsOpen) {
                throw new ArgumentException("Only non opened SerialPort objects may be given.");
            }
            InitializeComponent();
        }


        private void frmChooseCOM_Load(object sender, EventArgs e) {
            this.lstCOMPorts.Items.Clear();
            this.lstCOMPorts.Items.AddRange(SerialPort.GetPortNames());
        }

        private void btnOK_Click(object sender, EventArgs e) {
            try {
                // With nothing selected the name is null, so the assignment throws and the catch
                // reports an error. The finally block closes the port on every path, including
                // before the return.
                this._rs.PortName = (string)this.lstCOMPorts.SelectedItem;
                this._rs.Open();
            } catch {
                MessageBox.Show("Error opening the given COM port.");
                this.DialogResult = DialogResult.Abort;
                return;
            } finally {
                if (this._rs.IsOpen) {
                    this._rs.Close();
                }
            }
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
        }
    }
}

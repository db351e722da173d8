/*
 * Runs a program-flash update over the Commander held in _cmd. Both public entry points parse
 * Intel HEX text into _writes and then call the private worker. The worker erases flash, writes
 * each data record in file order and publishes progress through OnStatus. status returns
 * currentStepStatus each time, so every handler receives that shared object rather than a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using smart2_Firmware_Updater.com.callalix.util;
using smart2_Firmware_Updater.com.callalix.smart.exceptions;
using System.Threading;
using smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command;

namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32 {
    partial class FirmwareUpdate : IFirmwareUpdate {
        List<IntelHEX32.Entry> _writes;

        bool _firmwareUpdateRunning = false;
        /// <summary>
        /// Read only between block writes, so a cancel request takes effect after the write in
        /// progress has finished.
        /// </summary>
        bool _firmwareUpdateCancelled = false;

        public event Action<FirmwareUpdateStatus> OnStatus;

        FirmwareUpdateStatus status {
            get { return currentStepStatus; }
        }

        void fireOnStatus() {
            if (OnStatus != null) {
                OnStatus(status);
            }
        }

        /// <summary>
        /// Copies everything from the stream's current position to its end into memory; the caller
        /// then decodes the bytes as ASCII.
        /// </summary>
        byte[] ReadFully(System.IO.Stream input) {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            input.CopyTo(ms);
            return ms.ToArray();
        }

        IntelHEX32 readFirmwareFile(String firmware) {
            return new IntelHEX32(firmware);
        }

        #region IFirmwareUpdate Members

        public void doFirmwareUpdate(String firmware) {
            status
                .setStatus("Reading firmware from string")
                .setUndefined();
            fireOnStatus();
            IntelHEX32 ihex = this.readFirmwareFile(firmware);

            _writes = ihex._list;
            doFirmwareUpdate();
        }

        public void doFirmwareUpdate(System.IO.Stream firmware) {
            status
                .setStatus("Reading firmware from stream ...")
                .setUndefined();
            fireOnStatus();
            // ASCII decoding fits Intel HEX, which is plain text made of hex digits and colons.
            IntelHEX32 ihex = this.readFirmwareFile(System.Text.Encoding.ASCII.GetString(this.ReadFully(firmware)));

            _writes = ihex._list;
            doFirmwareUpdate();
        }

        private void doFirmwareUpdate() {
            this._firmwareUpdateRunning = true;
            this.status
                    .setStatus("Starting to erase old firmware")
                    .setUndefined();
            fireOnStatus();

            // Erase runs before any block is written.
            this._cmd.Execute(new EraseProgramFlash(), 60000); //erase

            this.status
                .setStatus("Grabbing blocks out of firmware")
                .setUndefined();
            fireOnStatus();

            this.status
                .setCurrent(0)
                .setMaximum(_writes.Count)
                .setStatus("Preparing write queue");
            fireOnStatus();

            Thread.Sleep(1000); //wait at least for 1 second (application may need time to bootup)

            // _writes must hold at least one entry here. This first block is written before the
            // loop and its progress is not reported, which is why the loop starts at 1.
            this._cmd.Execute(new WriteProgramFlash(_writes[0]._address, _writes[0]._data), 10000); //test if bootloader is available

            // Progress example: with 4 blocks the maximum is 4, current reads 1, 2, 3 during the
            // loop, and setDone then lifts it to 4.
            for (int i = 1; i < _writes.Count; i++) {
                this._cmd.Execute(new WriteProgramFlash(_writes[i]._address, _writes[i]._data), 10000);

                status
                    .setStatus("Update in progress ...")
                    .setCurrent(i);
                fireOnStatus();

                if (this._firmwareUpdateCancelled == true) {
                    this.status
                        .setStatus("Firmware update was cancelled by an user.")
                        .setUndefined();
                    fireOnStatus();
                    // Returns with the remaining blocks unwritten and without a done status.
                    return;
                }
            }

            this.status
                .setStatus("Firmware successfully updated")
                .setDone();
            fireOnStatus();

            this._firmwareUpdateRunning = false;
        }

        #endregion
    }
}

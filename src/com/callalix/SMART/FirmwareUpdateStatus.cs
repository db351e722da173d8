/*
 * Mutable progress record holding a status text plus current and maximum counts. Each setter
 * returns the same object, so calls can be chained before the record is published as one update.
 */
using System;

namespace smart2_Firmware_Updater.com.callalix.smart {
    class FirmwareUpdateStatus {
        private String _status;

        private int _current;
        /// <summary>
        /// A maximum of 0 together with current 0 means there is no known range; setUndefined puts
        /// the record in that state.
        /// </summary>
        private int _maximum;

        public FirmwareUpdateStatus() {
            this._status = "Unknown";
            this._current = 0;
            this._maximum = 0;
        }

        public String getStatus() {
            return this._status;
        }

        public FirmwareUpdateStatus setStatus(String val) {
            this._status = val;

            return this;
        }

        public int getCurrent() {
            return this._current;
        }

        public FirmwareUpdateStatus setCurrent(int val) {
            this._current = val;

            return this;
        }
        /// <summary>
        /// Marks completion as current equal to maximum. With no range yet it uses 1 of 1, so a
        /// maximum of 0 still reads as full.
        /// </summary>
        public FirmwareUpdateStatus setDone() {
            if (this._maximum > 0) {
                this._current = this._maximum;
            } else {
                this._current = 1;
                this._maximum = 1;
            }

            return this;
        }

        public FirmwareUpdateStatus setUndefined() {
            this._current = 0;
            this._maximum = 0;

            return this;
        }

        public int getMaximum() {
            return this._maximum;
        }

        public FirmwareUpdateStatus setMaximum(int val) {
            this._maximum = val;

            return this;
        }
    }
}

/*
 * Raised when a read reply reports an error or a length mismatch.
 */
using System;

namespace smart2_Firmware_Updater.com.callalix.smart.exceptions {
    class ReadException : Exception {
        public ReadException(String message) : base(message) {
        }
    }
}

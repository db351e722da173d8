/*
 * Raised when a device reply does not start as its command expects.
 */
using System;

namespace smart2_Firmware_Updater.com.callalix.smart.exceptions {
    class FatalResponseException : Exception {
        public FatalResponseException(String message) : base(message) {
        }
    }
}

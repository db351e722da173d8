/*
 * Raised when an Intel HEX record's checksum does not match its bytes.
 */
using System;

namespace smart2_Firmware_Updater.com.callalix.smart.exceptions {
    class ChecksumException : Exception {
        public ChecksumException(String message) : base(message) {
        }
    }
}

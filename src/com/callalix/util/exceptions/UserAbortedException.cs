/*
 * Raised when the COM dialog is cancelled; frmMain then exits with code 2.
 */
using System;

namespace smart2_Firmware_Updater.com.callalix.util.exceptions
{
    class UserAbortedException : Exception
    {
        public UserAbortedException() : base() { }
        public UserAbortedException(string message) : base(message) { }
    }
}

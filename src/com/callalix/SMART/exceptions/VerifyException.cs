/*
 * Exception carrying only a message, letting callers catch this case by its own type.
 */
using System;

namespace smart2_Firmware_Updater.com.callalix.smart.exceptions
{
    class VerifyException : Exception
    {
        public VerifyException(string message) : base(message) { }
    }
}

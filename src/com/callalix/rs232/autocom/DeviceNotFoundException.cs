/*
 * Message-less exception that frmMain answers with a cable-check dialog and exit code 1.
 */
using System;

namespace smart2_Firmware_Updater.com.callalix.rs232.autocom
{
    class DeviceNotFoundException : Exception
    {
        public DeviceNotFoundException() : base() { }
    }
}

/*
 * Chooses a firmware updater by asking the device for its version through the Commander. Major
 * version 2 or 100 yields a FirmwareUpdate bound to the same Commander. Major 0 is recognized but
 * unsupported, and any other value, including 1, ends in a generic exception.
 */
using System;
using smart2_Firmware_Updater.com.callalix.smart.command;
using smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32;

namespace smart2_Firmware_Updater.com.callalix.smart {
    class FirmwareUpdateBroker {
        Commander _cmd;

        public FirmwareUpdateBroker(Commander cmd) {
            this._cmd = cmd;
        }

        public IFirmwareUpdate GetFirmwareUpdate() {
            switch (determineMode()) {
                case smartMode.SMART2_BOOTLOADER:
                case smartMode.SMART2_APPLICATION:
                    IFirmwareUpdate fw = new FirmwareUpdate();
                    fw.SetCommander(this._cmd);
                    return fw;
                case smartMode.SMART1_BOOTLOADER:
                    throw new NotImplementedException("smart1");
                default:
                    throw new Exception("No device recognized. Communication problem?");
            }
        }

        private smartMode determineMode() {
            // The returned command is cast to ReadVersion to read the parsed version.
            ReadVersion cmd = (ReadVersion)this._cmd.Execute(new ReadVersion(), 5000, true);
            int version = cmd.getVersion().major;
            // Only the major number decides the mode; minor is ignored. Case 1 ends in UNKNOWN
            // just like unmatched values.
            switch (version) {
                case 0: //smart1 bootloader
                    return smartMode.SMART1_BOOTLOADER;
                case 1:
                    break;
                case 2: //smart2 application
                    return smartMode.SMART2_APPLICATION;
                default:
                    if (version == 100) { //smart2 bootloader
                        return smartMode.SMART2_BOOTLOADER;
                    }
                    break;
            }
            return smartMode.UNKNOWN;
        }

        enum smartMode {
            SMART1_BOOTLOADER,
            SMART2_BOOTLOADER,
            SMART2_APPLICATION,
            UNKNOWN
        }
    }
}

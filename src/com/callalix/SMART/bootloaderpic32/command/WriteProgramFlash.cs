/*
 * Write command for program flash. FirmwareUpdate sends one of these for each Intel HEX data
 * record.
 */
using smart2_Firmware_Updater.com.callalix.smart.exceptions;

namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command {
    class WriteProgramFlash : AbstractWrite {
        public WriteProgramFlash(int address, byte[] data) : base((int)BootCommands.WRITE_PROGRAM_FLASH, address, data) { }
    }
}

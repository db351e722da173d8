/*
 * Read command bound to the READ_PROGRAM_FLASH number; framing and checks come from AbstractRead.
 */
using smart2_Firmware_Updater.com.callalix.smart.exceptions;

namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command {
    class ReadProgramFlash : AbstractRead {
        public ReadProgramFlash(int address, int lengthToRead) : base((int)BootCommands.READ_PROGRAM_FLASH, address, lengthToRead) { }
    }
}

/*
 * Bootloader read command passing a fixed command code, start address and byte count to
 * AbstractRead.
 */
using smart2_Firmware_Updater.com.callalix.smart.exceptions;

namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command
{
    class ReadExternalEEPROM : AbstractRead
    {
        public ReadExternalEEPROM(int address, int lengthToRead) : base(0x24, address, lengthToRead) { }
    }
}

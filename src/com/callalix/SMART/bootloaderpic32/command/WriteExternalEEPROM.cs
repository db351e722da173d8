/*
 * Write command for external memory, using AbstractWrite framing with the WRITE_EXTERNAL_MEMORY
 * number.
 */
namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command {
    class WriteExternalEEPROM : AbstractWrite {
        public WriteExternalEEPROM(int address, byte[] buffer) : base((int)BootCommands.WRITE_EXTERNAL_MEMORY, address, buffer) { }
    }
}

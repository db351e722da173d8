/*
 * Maps each bootloader command to a fixed numeric code. The values are explicit and skip 0x24,
 * 0x26 and 0x27, so give any new member an explicit value.
 */
namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command {
    enum BootCommands {
        ERASE_PROGRAM_FLASH = 0x20,
        WRITE_PROGRAM_FLASH = 0x21,
        READ_PROGRAM_FLASH = 0x22,
        VERIFY_FLASH_MEMORY = 0x23,
        WRITE_EXTERNAL_MEMORY = 0x25,
        ERASE_EXTERNAL_MEMORY = 0x28,
        VERIFY_EXTERNAL_FLASH = 0x29,
        VERIFY_EXTERNAL_MEMORY = 0x2A,
        RESET_SYSTEM = 0x2B
    }
}

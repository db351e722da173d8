using System.Collections.Generic;

namespace smart2_Firmware_Updater.com.callalix.rs232.autocom
{
    interface ICOMMagic
    {
        int[] getMagicRequest();
        List<int[]> getMagicResponse();
    }
}

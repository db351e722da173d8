/*
 * Contract for a firmware updater: given a Commander, it writes an IntelHEX32 image, reports
 * completion, and exposes per-step and overall progress status.
 */
using smart2_Firmware_Updater.com.callalix.util;
using smart2_Firmware_Updater.com.callalix.smart.command;

namespace smart2_Firmware_Updater.com.callalix.smart
{
	interface IFirmwareUpdate
	{
		void SetCommander(Commander cmd);
        void PerformUpdate(IntelHEX32 file);
        bool UpdateHasCompleted();
		
		FirmwareUpdateStatus GetCurrentStepStatus();
		FirmwareUpdateStatus GetOverallStatus();
	}
}

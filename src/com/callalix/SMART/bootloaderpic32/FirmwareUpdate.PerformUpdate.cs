/*
 * Drives a bootloader firmware update over a Commander, writing an IntelHEX32 image into three
 * memory regions in a fixed order. PerformUpdate checks the device version and resets it into
 * bootloader mode when needed. It then erases program flash, writes and verifies external flash,
 * then external EEPROM, then program flash, and resets the device. Each step filters the image's
 * entries by an IStorageAddressData range, and updateGeneral does the writing. Two
 * FirmwareUpdateStatus objects are updated in place, the getters return those same instances, and
 * SetCommander must be called before PerformUpdate.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using smart2_Firmware_Updater.com.callalix.smart.exceptions;
using smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command;
using smart2_Firmware_Updater.com.callalix.smart.command;
using smart2_Firmware_Updater.com.callalix.smart;
using smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32;
using smart2_Firmware_Updater.com.callalix.util;

namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32
{
	partial class FirmwareUpdate : IFirmwareUpdate
	{
		private Commander _cmd;
		/// <summary>
		/// Set only after the final Reset returns; an exception in any earlier step leaves it
		/// false.
		/// </summary>
		private bool _completed = false;
		private FirmwareUpdateStatus currentStepStatus = new FirmwareUpdateStatus();
		private FirmwareUpdateStatus overallStatus = new FirmwareUpdateStatus();
		
		public void SetCommander(Commander cmd) 
			{
				_cmd = cmd;
			}
			
			
		public void PerformUpdate(IntelHEX32 file)
		{
		    // Major version 2 is reset, given 100 ms and read again before continuing; 100
		    // proceeds directly; any other major throws before anything is erased.
		    ReadVersion readVersion = (ReadVersion)_cmd.Execute(new ReadVersion(), 100, true);
			
			switch (readVersion.getVersion().major)
			{
				case 2:
					{
						_cmd.Execute(new Reset(), 5000, true);
						Thread.Sleep(100);
                		readVersion = (ReadVersion)_cmd.Execute(new ReadVersion(), 5000, true);
						break;
					}
					case 100: //already in bootloader mode
						break;
					default:
		                throw new Exception("Wrong smart2 Version: " + readVersion.getVersion().major);
			}
		
			// The four steps set current to 1 through 4 against this maximum of 5.
			overallStatus.setStatus("Begin").setMaximum(5);
							
			eraseProgramFlash();
			updateExternalFlash(file);
			updateExternalEEPROM(file);
			updateProgramFlash(file);
			
			overallStatus.setStatus("Done").setDone();
			currentStepStatus.setStatus("Done").setDone();
			
			_cmd.Execute(new Reset(), 5000, true);
			_completed = true;
		}
		
		public bool UpdateHasCompleted()
		{
			return _completed;
		}
		
		#region "update steps"
		
		protected void eraseProgramFlash()
		{
			overallStatus.setStatus("Erase application").setCurrent(1);
			currentStepStatus.setStatus("Erase application").setCurrent(0).setMaximum(1);
			
			_cmd.Execute(new EraseProgramFlash(), 5000, true);
			
			currentStepStatus.setDone();
		}
		
		protected void updateExternalFlash(IntelHEX32 file)
		{
			overallStatus.setStatus("Update external memory (Flash)").setCurrent(2);
			currentStepStatus.setStatus("Determine affected address borders").setUndefined();
			
			IStorageAddressData addr = new ExternalFlash();
			// Min and max start at the opposite bounds so the first in-range entry replaces both.
			// Example: entries at 0x100 and 0x4000 yield EraseExternalFlash(0x3F00, 0x100).
			int addr_min = addr.GetAddrUpperBound();
			int addr_max = addr.GetAddrLowerBound();
			file._list.FindAll(delegate(IntelHEX32.Entry e){
				if(e._address >= addr.GetAddrLowerBound() && e._address <= addr.GetAddrUpperBound()) return true;
				else return false;
			}).ForEach(delegate(IntelHEX32.Entry e) {
				if(e._address < addr_min) addr_min = e._address;
				if(e._address > addr_max) addr_max = e._address;
			});
			
			currentStepStatus.setStatus("Erase memory");
			_cmd.Execute(new EraseExternalFlash(addr_max-addr_min, addr_min), 30000, true);
			
			
			this.updateGeneral(file, new ExternalFlash(), typeof(WriteExternalFlash), "Update memory (Line: {0,5})");
			
			
			currentStepStatus.setStatus("Verify memory").setUndefined();
			_cmd.Execute(new VerifyExternalFlash(), 90000, true);
			
			currentStepStatus.setDone();
		}
		
		protected void updateExternalEEPROM(IntelHEX32 file)
		{
			overallStatus.setStatus("Update external memory (EEPROM)").setCurrent(3);
			
			// Writing finishes before the read-back loop below checks every in-range entry.
			this.updateGeneral(file, new ExternalEEPROM(), typeof(WriteExternalEEPROM), "Update memory (Line: {0,5})");
			
			IStorageAddressData addr = new ExternalEEPROM();
			List<IntelHEX32.Entry> mem = file._list.FindAll(delegate(IntelHEX32.Entry e){
				if(e._address >= addr.GetAddrLowerBound() && e._address <= addr.GetAddrUpperBound()) return true;
				else return false;
			});
			
			int currentLine = 0;
			
            overallStatus.setStatus("Verify external memory (EEPROM)");
			currentStepStatus.setStatus("Verify memory").setCurrent(currentLine).setMaximum(mem.Count);
			
			// Each entry is read back at its address with its own length and compared byte by
			// byte; the first mismatch throws VerifyException, so program flash is never written.
			mem.ForEach(delegate(IntelHEX32.Entry e){
				currentStepStatus.setStatus(string.Format("Verify memory (Line: {0,5})",currentLine+1)).setCurrent(currentLine);
				Command cmd = _cmd.Execute(new ReadExternalEEPROM(e._address, e._data.Length), 5000, true);
				
				for(int i = 0; i < cmd.getResult().buffer.Length; i++)
				{
					if(e._data[i] != cmd.getResult().buffer[i]) throw new VerifyException("EEPROM verify failed");
				}
				
				currentLine++;
			});
		}
		
		protected void updateProgramFlash(IntelHEX32 file)
		{
			overallStatus.setStatus("Update application").setCurrent(4);

			this.updateGeneral(file, new ProgramFlash(), typeof(WriteProgramFlash), "Update application (Line: {0,5})");

			currentStepStatus.setStatus("Verify application.").setUndefined();
			_cmd.Execute(new VerifyProgramFlash(), 5000, true);
		}
		
		protected void updateGeneral(IntelHEX32 file, IStorageAddressData addr, Type writeCommand, string stepOutput)
		{
			// Only types whose direct base is AbstractWrite pass, so a deeper subclass is
			// rejected; the type also needs a public constructor taking the int address and the
			// entry data, as Activator uses below.
			if(writeCommand.BaseType != typeof(AbstractWrite)) throw new NotSupportedException("updateGeneral only works with WriteCommand of Type AbstractWrite");
			
			List<IntelHEX32.Entry> mem = file._list.FindAll(delegate(IntelHEX32.Entry e){
				if(e._address >= addr.GetAddrLowerBound() && e._address <= addr.GetAddrUpperBound()) return true;
				else return false;
			});
			
			int i = 0;
			
			currentStepStatus.setCurrent(i).setMaximum(mem.Count);
			
			// The anonymous delegate captures i, so the status shows a 1-based line count as
			// entries are written in list order.
			mem.ForEach(delegate(IntelHEX32.Entry e) {
				currentStepStatus.setStatus(string.Format(stepOutput, i+1)).setCurrent(i);
			
				// Device address is the image address minus the region offset: an EEPROM entry at
				// 0x1000010 is sent as 0x10, while both flash regions pass addresses unchanged.
				Command cmd = (Command)Activator.CreateInstance(writeCommand, e._address - addr.GetAddrOffset(), e._data);
				
				_cmd.Execute(cmd, 5000, true);
				
				i++;
			});
		}
		
		#endregion
		
		
		public FirmwareUpdateStatus GetCurrentStepStatus()
		{
			return currentStepStatus;
		}
		
		public FirmwareUpdateStatus GetOverallStatus()
		{
			return overallStatus;
		}
		
		#region "defining flash sizes"
		/// <summary>
		/// Inclusive address range of one memory region, plus the offset subtracted before writing.
		/// </summary>
		protected interface IStorageAddressData
		{
			int GetAddrUpperBound();
			int GetAddrLowerBound();
			int GetAddrOffset();
		}
		
		/// <summary>
		/// Covers 0x000000 to 0x1FFFFF with no offset.
		/// </summary>
		private class ExternalFlash : IStorageAddressData
		{
			    #region IStorageAddressData Members

			public int GetAddrUpperBound()
			{
				return 0x1FFFFF;
			}

			public int GetAddrLowerBound()
			{
				return 0x000000;
			}

			public int GetAddrOffset()
			{
				return 0;
			}

			#endregion
		}
		/// <summary>
		/// Covers 0x1000000 to 0x101FFFF, rebased to start at zero on the device.
		/// </summary>
		private class ExternalEEPROM : IStorageAddressData
		{
			#region IStorageAddressData Members

			public int GetAddrUpperBound()
			{
				return 0x101FFFF;
			}

			public int GetAddrLowerBound()
			{
				return 0x1000000;
			}

			public int GetAddrOffset()
			{
				return 0x1000000;
			}

			#endregion
		}
		/// <summary>
		/// Covers 0x1D005000 to 0x1D07FFFF with no offset.
		/// </summary>
		private class ProgramFlash : IStorageAddressData
		{
			#region IStorageAddressData Members

			public int GetAddrUpperBound()
			{
				return 0x1D07FFFF;
			}

			public int GetAddrLowerBound()
			{
				return 0x1D005000;
			}

			public int GetAddrOffset()
			{
				return 0x00000000;
			}

			#endregion
		}
		#endregion
	}
}

/*
 * Contract for a serial-port connection: opening by port number or name, reopening, auto-detecting
 * a port for a device, closing, and reading or writing bytes held as ints.
 */
using System;
using smart2_Firmware_Updater.com.callalix.rs232.autocom;

namespace smart2_Firmware_Updater.com.callalix.rs232
{
	interface IRS232
	{
		void OpenCOM(int comport, int baudrate);
		void OpenCOM(string comport, int baudrate);
		void ReOpen();
		String FindCOMAutoPort(int baudrate, ICOMMagic device);
		void CloseCOM();
		void WriteByte(int b);
		void WriteBytes(int[] b);
		int ReadByte();
		int[] ReadBytes(int len);
		int ReadBytesAvailable();
	}
}

using smart2_Firmware_Updater.com.callalix.smart.exceptions;

namespace smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command
{
	class VerifyExternalFlash : Command
	{
		public override byte[] getBinary()
		{
			return new byte[] { 0x29 };
		}

		public override void processBinary(byte[] body)
		{
			if (body[0] != 0x29) throw new FatalResponseException("Unexpected beginning of result.");
			if(body[1] != 0x0) throw new VerifyException("Verify error: " + body[1]);
			if(body[2] != 0x1) throw new VerifyException("Verify failed");				
		}
	}
}

/*
 * Holds an address, a length and a byte buffer as public fields, stored by the constructor exactly
 * as given.
 */
namespace smart2_Firmware_Updater.com.callalix.smart
{
    class Result
    {
        public int address;
        public int bufferlen;
        public byte[] buffer;

        public Result(int address, int bufferlen, byte[] buffer)
        {
            this.address = address;
            this.bufferlen = bufferlen;
            this.buffer = buffer;
        }
    }
}

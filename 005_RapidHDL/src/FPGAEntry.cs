namespace RapidHDL
{
	/// <summary>
	/// One packet of data for an FPGA with route, address and read/write flag; every field starts
	/// at zero or false.
	/// </summary>
	public class FPGAEntry
	{
		public uint Data = 0x00; //information to transmit
		public int Route = 0; //destination FPGA
		public bool WriteBit = false; //write/read bit or data packet
		public int Address = 0; //address of the data packet

		public FPGAEntry()
		{

		}
	}
}

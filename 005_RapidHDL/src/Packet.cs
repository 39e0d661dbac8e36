namespace RapidHDL
{
	/// <summary>
	/// Route bits of a memory request's reply: 01 read, 11 write.
	/// </summary>
	public static class ROUTE
	{
		public const int BOTH = 3;
	}

	public class Packet
	{
        public uint Data;
        public uint Route;

		/// <summary>
		/// True if any bit of the mask is set in Route. Route 6 with mask 4 gives true, and mask 0
		/// always gives false.
		/// </summary>
		public bool CompareRoute(int piMask)
		{
            return ((this.Route & piMask) != 0);
        }


	}
}

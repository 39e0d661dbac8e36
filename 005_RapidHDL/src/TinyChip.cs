using System.Windows.Forms;

namespace RapidHDL
{
	/// <summary>
	/// Summary description for TinyChip.
	/// </summary>
	internal class TinyChip : RapidHardware
	{
		/// <summary>
		/// All behaviour comes from the RapidHardware defaults.
		/// </summary>
		public TinyChip()
		{

		}
	}
}

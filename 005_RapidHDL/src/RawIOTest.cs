/*
 * Checks raw device I/O by writing values to the base address and reading each one back: 5 once,
 * then 0 to 9 on every rep. The first mismatch returns the text gathered so far, including the
 * device's last error.
 */
using PicoInterface;

namespace RapidHDL
{
	public static class  RawIOTest
	{
		public static string Test(int piReps)
		{

			string sResult = "";
			sResult += PicoIO.Attach("cfbase.bit");
			sResult += "\n";
			PicoInvoke.WriteDevice(PicoIO.BASE_ADDR, 5);
			if (PicoInvoke.ReadDevice(PicoIO.BASE_ADDR) != 5)
			{
				sResult += "Error On First Try";
				return sResult + "\n";
			}

			int count;
			for (int i = 0; i < piReps; i++)
			{
				for (int j = 0; j < 10; j++)
				{
					PicoInvoke.WriteDevice(PicoIO.BASE_ADDR, j);
					if (PicoInvoke.ReadDevice(PicoIO.BASE_ADDR) != j)
					{
						int iRead = PicoInvoke.ReadDevice(PicoIO.BASE_ADDR);
						sResult = sResult + "--" + PicoInvoke.GetLastError() + "--";
						// The loop number counts across reps, so a failure on value 3 in rep 2
						// reports loop 23.
						count = i * 10 + j;
						sResult = sResult + "Error On Loop " + count + " and rep " + i;
						return sResult + "\n";
					}
				}
			}
			count = piReps * 10 + 10;
			sResult = sResult + "Passed " + count + " loops";
			return sResult + "\n";
		}
	}
}

/*
 * Reports Unix when the runtime's platform value, read as an int, is 4 or 128.
 */
using System;

namespace RapidHDL
{
	/// <summary>
	/// Mainly unix helpers.
	/// </summary>
	public class Utility
	{
		public Utility()
		{
		}

		public static bool IsUnix()
		{
			int p=(int)System.Environment.OSVersion.Platform;
			if ((p==4)||(p==128)) return true;
			return false;
		}
	}
}

/*
 * A script command that yields a fixed text when run and, for Verilog, becomes a $display of the
 * clock time and that text, scheduled at SignalView priority.
 */
#region Using Directives


#endregion

namespace RapidHDL
{
	class HWScriptEcho : HWScriptCommand
	{
		string sOutput;

		public HWScriptEcho(RapidHardware poRapidHardware, int piClockTime, string psValue)
			: base(poRapidHardware, piClockTime, (int)HWScriptCommandPriorities.SignalView)
		{
			sOutput = psValue;
		}


		public override string DoCommand()
		{
			return sOutput;
		}


		public override string ToVerilog()
		{
			return "$display(\"" + ClockTime.ToString() + "," + sOutput + "\");";
		}
	} // class HWScriptEcho
} // namespace RapidHDL

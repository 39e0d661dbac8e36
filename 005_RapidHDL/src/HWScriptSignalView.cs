/*
 * A script command that reads a named signal view at its clock time and reports it as "name =
 * {value}", optionally filtered. Construction looks the view up through the system interface.
 * DoCommand applies the chosen format to that view, reads the trimmed formatted value and returns
 * an empty string when the filter rejects it. ToVerilog emits a matching $display of the view's
 * HDL name.
 */
#region Using Directives

using System;

#endregion

namespace RapidHDL
{
	public class HWScriptSignalView : HWScriptCommand
	{
		SignalView oSignalView;
		SignalFormat eSignalFormat;
		string sFilterValue = "";

		/// <summary>
		/// This one and the next reject an unknown signal name up front instead of failing later
		/// when the command runs.
		/// </summary>
		public HWScriptSignalView(RapidHardware poRapidHardware, int piClockTime, string psSignalName, SignalFormat peSignalFormat, string psFilterValue)
			: base(poRapidHardware, piClockTime, (int)HWScriptCommandPriorities.SignalView)
		{
			oSignalView = oRapidHardware.SystemInterface.GetSignalView(psSignalName);
			if (oSignalView == null)
				throw new Exception("Signal View Named " + psSignalName + " was not found.");

			eSignalFormat = peSignalFormat;
			sFilterValue = psFilterValue;
		}
		public HWScriptSignalView(RapidHardware poRapidHardware, int piClockTime, string psSignalName, SignalFormat peSignalFormat)
			: base(poRapidHardware, piClockTime, (int)HWScriptCommandPriorities.SignalView)
		{
			oSignalView = oRapidHardware.SystemInterface.GetSignalView(psSignalName);
			if (oSignalView == null)
				throw new Exception("Signal View Named " + psSignalName + " was not found.");
			eSignalFormat = peSignalFormat;
			sFilterValue = "";
		}
		public HWScriptSignalView(RapidHardware poRapidHardware, int piClockTime, string psSignalName)
			: base(poRapidHardware, piClockTime, (int)HWScriptCommandPriorities.SignalView)
		{
			oSignalView = oRapidHardware.SystemInterface.GetSignalView(psSignalName);
			// With no format given, the view's current format is kept.
			eSignalFormat = oSignalView.SignalFormat;
			sFilterValue = "";
		}


		public override string DoCommand()
		{
			// The format is written onto the shared view object, so it stays in effect for later
			// readers of that view.
			oSignalView.SignalFormat = eSignalFormat;
			string sValue = oSignalView.FormattedValue.Trim();

			// A filter starting with "!" hides the value when it equals the rest. One starting
			// with "=", or with neither, shows only an exact match. For filter "!0", value "0"
			// returns "" while "1" returns "name = {1}".
			if (sFilterValue != "")
			{
				if (sFilterValue.Substring(0, 1) == "!")
				{
					if (sValue == sFilterValue.Substring(1, sFilterValue.Length-1))
						return "";
				}
				else
				{
					if (sFilterValue.Substring(0, 1) == "=")
					{
						if (sValue != sFilterValue.Substring(1, sFilterValue.Length-1))
							return "";
					}
					else
					{
						if (sValue != sFilterValue)
							return "";
					}
				}
			}

			return oSignalView.Name + " = {" + sValue + "}";
		}


		public override string ToVerilog()
		{
			// The filter and the chosen format are not applied here; the value is always printed
			// in binary with %b.
			return "$display(\"" + ClockTime.ToString() + "," + oSignalView.NameHDL + " = {%b}\"," + oSignalView.NameHDL + ")";
		}
	} // class HWScriptSignalView
} // namespace RapidHDL

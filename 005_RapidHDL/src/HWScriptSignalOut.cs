/*
 * Represents one scripted write of a text value to a named signal source at a given clock time.
 * DoCommand applies the value through the source's format and returns a log line. ToVerilog and
 * SignalValue render the same text as a binary string sized to the source's width.
 */
using System;

namespace RapidHDL
{
    internal class HWScriptSignalOut : HWScriptCommand
    {
        SignalSource oSignalSource;
        string sValue;
        SignalFormat eSignalFormat;

        /// <summary>
        /// The source is looked up by name when the command is built, so an unknown name throws
        /// while the script is being put together, not when the command runs.
        /// </summary>
        public HWScriptSignalOut(RapidHardware poRapidHardware,int piClockTime, string psSignalName, string psValue, SignalFormat peSignalFormat)
            : base(poRapidHardware, piClockTime, -1)
        {
            // Get the source from the interface
            oSignalSource = oRapidHardware.SystemInterface.GetSignalSource(psSignalName);

            // make sure it exists
            if (oSignalSource == null) throw new Exception("Signal source named " + psSignalName + " does not exist.");

            sValue = psValue;
            eSignalFormat = peSignalFormat;

        }

        public HWScriptSignalOut(RapidHardware poRapidHardware, int piClockTime, string psSignalName, string psValue)
            : base(poRapidHardware, piClockTime, -1)
        {
            // Get the source from the interface
            oSignalSource = oRapidHardware.SystemInterface.GetSignalSource(psSignalName);

            // make sure it exists
            if (oSignalSource == null) throw new Exception("Signal source named " + psSignalName + " does not exist.");

            sValue = psValue;
            // Without an explicit format, this takes the source's format as it stands now and
            // reapplies it in DoCommand.
            eSignalFormat = oSignalSource.SignalFormat;


            
        }



        public override string DoCommand()
        {
            // The format is set before the value so that the text is taken in this command's
            // format, not in whatever format another command left on the source.
            oSignalSource.SignalFormat = eSignalFormat;
            oSignalSource.FormattedValue = sValue;
            return "set " + oSignalSource.Name + " = {"+ oSignalSource.FormattedValue+"}";
        }

        public override string ToVerilog()
        {
            string toHardware = Conversion.StringFormatToBinary(sValue, eSignalFormat, oSignalSource.Width);

            return oSignalSource.NameHDL + " = {" + oSignalSource.Width + "'b" + toHardware + "}";
        }

        public override string SignalNameHDL()
        {
            return oSignalSource.NameHDL;
        }

        public override string SignalValue()
        {
            return Conversion.StringFormatToBinary(sValue, eSignalFormat, oSignalSource.Width);
        }
    }
}

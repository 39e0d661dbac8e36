/*
 * Script command that checks a named signal against an expected value at a given clock time. It
 * runs either during simulation through DoCommand or as a Verilog test statement from ToVerilog.
 * The signal view is resolved once in the constructor, and without an explicit format the view's
 * current format is captured then.
 */
namespace RapidHDL {
using System;
internal class HWScriptSignalCheck : HWScriptCommand {
    private SignalView oSignalView;
    private string sValue;
    private SignalFormat eSignalFormat;
    public HWScriptSignalCheck(RapidHardware poRapidHardware,int piClockTime,string psSignalName,string psValue,SignalFormat peSignalFormat):base(poRapidHardware,piClockTime,(int)HWScriptCommandPriorities.SignalCheck) {
        oSignalView=oRapidHardware.SystemInterface.GetSignalView(psSignalName);
        sValue=psValue;
        eSignalFormat=peSignalFormat;
    }
    public HWScriptSignalCheck(RapidHardware poRapidHardware,int piClockTime,string psSignalName,string psValue):base(poRapidHardware,piClockTime,(int)HWScriptCommandPriorities.SignalCheck) {
        oSignalView=oRapidHardware.SystemInterface.GetSignalView(psSignalName);
        sValue=psValue;
        eSignalFormat=oSignalView.SignalFormat;
    }
    public override string DoCommand() {
        // The stored format is applied to the signal view before reading it, so the view keeps
        // this format afterwards. Both sides are trimmed before comparing, and an empty return
        // means the check passed.
        oSignalView.SignalFormat=eSignalFormat;
        if (oSignalView.FormattedValue.Trim()!=sValue.Trim()) {
            return "ERROR: expected "+oSignalView.Name+" = {"+sValue.Trim()+"} != {"+oSignalView.FormattedValue.Trim()+"}";
        }
        else
            return "";
    }
    
    public override string ToVerilog() {
        // The expected value is converted to binary at the signal's width and written as a Verilog
        // sized literal; for example, a width of 4 gives a literal starting with 4'b.
        string sExpected=oSignalView.Width+"'b"+Conversion.StringFormatToBinary(sValue,eSignalFormat,oSignalView.Width);
        // The generated statement prints an ERROR line only when the signal differs, tagged with
        // the clock time and the actual value in binary.
        return "if ("+oSignalView.NameHDL+" != "+sExpected+") $display(\"ERROR:"+ClockTime+","+oSignalView.NameHDL+" = %b, expecting "+sExpected
            +"\","+oSignalView.NameHDL+")";
    }
    
    public override string SignalNameHDL() {
        return oSignalView.NameHDL;
    }
    public override string SignalValue() {
        return Conversion.StringFormatToBinary(sValue,eSignalFormat,oSignalView.Width);
    }
}
}

/*
 * Defines timed commands for a hardware script: each one carries a clock time and a priority,
 * which are folded into one sortable ScheduleTime. Subclasses override DoCommand, ToVerilog,
 * SignalNameHDL and SignalValue, whose base versions return empty strings. The pause command
 * reports "PAUSE" and contributes no Verilog.
 */
namespace RapidHDL
{
    /// <summary>
    /// Order of script commands within one clock (HWScriptCommand.ScheduleTime): views, checks
    /// and echoes keep the order they were added in, and a pause comes after them.
    /// </summary>
    public enum HWScriptCommandPriorities
    {
        SignalView = 10,
        SignalCheck = 10,
        Pause = 20
    }

    public class HWScriptCommand
    {
        protected int iClockTime;
        protected int iPriority;

        protected RapidHardware oRapidHardware;

        public HWScriptCommand(RapidHardware poRapidHardware, int piClockTime, int piPriority)
        {
            this.oRapidHardware = poRapidHardware;
            iClockTime = piClockTime;
            iPriority = piPriority;
        }

        public double ScheduleTime
        {
            // The priority becomes a fraction of a clock. At clock 5 a view or check (10) gives
            // 5.1 and a pause (20) gives 5.2, so sorting by this value puts the pause last within
            // its clock. A priority of 100 or more would reach the next clock's value.
            get { return iClockTime + (double)iPriority / 100; }
        }

    
        public virtual string DoCommand()
        {
            return "";
        }

        public int ClockTime
        {
            get
            {
                return iClockTime;
            }
        }

        public int Priority
        {
            get
            {
                return iPriority;
            }
        }

        public virtual string ToVerilog()
        {
            return "";
        }

        public virtual string SignalNameHDL()
        {
            return "";
        }
        public virtual string SignalValue()
        {
            return "";
        }


    }

    class HWScriptPause : HWScriptCommand
    {
        public HWScriptPause(RapidHardware poRapidHardware, int piClockTime)
            : base(poRapidHardware, piClockTime, (int)HWScriptCommandPriorities.Pause)
        {
        }
        public override string DoCommand()
        {
            return "PAUSE";
        }
        public override string ToVerilog()
        {
            return "";
        }
    }
}

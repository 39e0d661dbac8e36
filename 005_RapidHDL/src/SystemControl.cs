/*
 * Routes clock and reset control either to the FPGA interface, when Settings.RunFromXilinx is set,
 * or to the software simulation. Each method checks the relevant settings first and returns false
 * when clocking or reset is turned off. In simulation, StartClock and StopClock do nothing and
 * return false, while Stop returns true.
 */
namespace RapidHDL
{
    public class SystemControl
    {
        private RapidHardware RapidHardware;

        public bool IsClockRunning()
        {
            if (this.RapidHardware.Settings.RunFromXilinx)
                return (this.RapidHardware.FPGAInterface.IsClockRunning());
            return (false);
        }

        public SystemControl(RapidHardware poRapidHardware)
        {
            this.RapidHardware = poRapidHardware;
        }

        public string Start()
        {
            if (this.RapidHardware.Settings.RunFromXilinx)
                return (this.RapidHardware.FPGAInterface.Start());
            // In simulation nothing is started; only the message is returned.
            return ("Starting Simulation");
        }

        public bool Reset()
        {
            if (!this.RapidHardware.Settings.UseReset) return (false);
            if (this.RapidHardware.Settings.RunFromXilinx)
                return (this.RapidHardware.FPGAInterface.Reset());
            // In simulation a reset holds MAIN_RESET at 1 for four Go cycles and then releases it.
            // If UseClock is off, Go returns false and the signal is set and cleared with no
            // cycles between.
            this.RapidHardware.SystemInterface.SetSignal("MAIN_RESET", 1);
            this.Go(4);
            this.RapidHardware.SystemInterface.SetSignal("MAIN_RESET", 0);
            return (true);
        }


        public bool Go(int piClockCycles)
        {
            if (!this.RapidHardware.Settings.UseClock) return (false);

            if (this.RapidHardware.Settings.RunFromXilinx)
                return (this.RapidHardware.FPGAInterface.Go(piClockCycles));
            this.RapidHardware.Simulation.Clock.DoClock(piClockCycles);
            return (true);
        }

        public bool StartClock()
        {
            if (!this.RapidHardware.Settings.UseClock) return (false);

            if (this.RapidHardware.Settings.RunFromXilinx)
            {
                return (this.RapidHardware.FPGAInterface.StartClock());
            }
            return (false);
        }

        public bool StopClock()
        {
            if (!this.RapidHardware.Settings.UseClock) return (false);

            if (this.RapidHardware.Settings.RunFromXilinx)
                return (this.RapidHardware.FPGAInterface.StopClock());
            return (false);
        }


        public bool Stop()
        {
            if (this.RapidHardware.Settings.RunFromXilinx)
                return (this.RapidHardware.FPGAInterface.Stop());
            return (true);
        }

        public long ClockCycles()
        {
            if (this.RapidHardware.Settings.RunFromXilinx)
                return (this.RapidHardware.FPGAInterface.ClockCycles);
            // The cycle count is TimeNow times Frequency, truncated to int; for example, TimeNow
            // 2.6 at Frequency 4 gives 10.4, reported as 10.
            return (int)(this.RapidHardware.Simulation.Clock.TimeNow * this.RapidHardware.Simulation.Clock.Frequency);
        }

    }

}

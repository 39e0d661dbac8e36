/*
 * A hardware test setup. It applies settings, then builds a counter component whose enable is a
 * signal source and whose reset is the main reset. It adds a count signal view shown as unsigned,
 * and a script that views and checks the count at set times.
 */
namespace RapidHDL
{
    public class TestCounter : RapidHardware
    {
        public override bool ConfigureSettings()
        {
            this.Settings.UseStart = false;
            this.Settings.BuildHardware = true;
            this.Settings.ForceBuildHardware = false;
            this.Settings.RunFromXilinx = true;
            this.Settings.ClockFrequency = 1;
            this.Settings.UseSDRAM = true;
            this.Settings.BuildRemote = false;
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
        {
            UpCounter oCounter = new UpCounter(TopLevelComponent, "counter", TopLevelComponent.MainClock,
                14, true, true, 0, 15, 1);
            SystemInterface.AddSignalSource("enable", oCounter.EnableIn, 1);

            oCounter.ResetIn.Connection = TopLevelComponent.MainReset;

            // Index pairs 0-0 and 4-4 link one counter bit to the test bus, and pairs 1-12 and
            // 0-11 fill twelve further bits from a 12-bit zero constant.
            TopLevelComponent.TestBusWrite.ConnectSubset(0, 0, oCounter.CountOut, 4, 4);
            TopLevelComponent.TestBusWrite.ConnectSubset(1, 12, Operators.CONST(TopLevelComponent, 0, 12), 0, 11);

            return true;
        }

        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {
            SystemInterface.AddSignalView("count", "counter.COUNT_O");
            SystemInterface.FormatSignalView("count", SignalFormat.Unsigned);
            return true;
        }

        public override bool GenerateHardwareScripts()
        {
            // The checks expect count values 8 and 10 at times 8 and 10, with an echo and a pause
            // at time 9 between them.
            HardwareScript oHardwareScript = HardwareScripts.NewScript("test");
            oHardwareScript.SignalView(5, "count");
            oHardwareScript.SignalCheck(8, "count", "8");
            oHardwareScript.Echo(9, "Echo Test");
            oHardwareScript.Pause(9);
            oHardwareScript.SignalCheck(10, "count", "10");
            oHardwareScript.SignalView(11, "count");
            return true;
        }
    }
}

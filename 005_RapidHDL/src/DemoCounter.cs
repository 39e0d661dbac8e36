/*
 * Builds a demo design around one UpCounter that is clocked by the top level's main clock and
 * reset by its main reset. The counter's enable input is offered to the host as a one-bit signal
 * source, and part of its count drives the test bus. The count is exposed as an unsigned signal
 * view named "count", and a script named "test" views and checks that value.
 */
using RapidHDL;
using RapidHDL.Math;

namespace RapidHDL
{
    /// <summary>
    /// Demo application: one counter driven by the main clock, exposed to the host for control and
    /// viewing, with a scripted count check.
    /// </summary>
    public class DemoCounter : RapidHardware
    {
        public override bool ConfigureSettings()
        {
            Settings.UseStart = false;
            Settings.BuildHardware = true;
            Settings.ForceBuildHardware = false;
            Settings.RunFromXilinx = true;
            Settings.ClockFrequency = 1;
            Settings.UseSDRAM = true;
            Settings.BuildRemote = false;
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
        {
            UpCounter oCounter;

            oCounter = new UpCounter(TopLevelComponent, "counter",
                                        TopLevelComponent.MainClock, 14,
                                        true, true, 0, 15, 1);
            SystemInterface.AddSignalSource("enable", oCounter.EnableIn, 1);
            oCounter.ResetIn.Connection = TopLevelComponent.MainReset;

            //*********** Directly connect test bus for 1-to-1 testing ***********

            TopLevelComponent.TestBusWrite.ConnectSubset
              (0, 0, oCounter.CountOut, 4, 4);

            // Ties a 12-bit constant zero into the test bus alongside the counter bit connected
            // above.
            TopLevelComponent.TestBusWrite.ConnectSubset
              (1, 12, Operators.CONST(TopLevelComponent, 0, 12), 0, 11);

            return true;
        }

        public override bool ConfigureSignalViews
                           (TopLevelComponent TopLevelComponent)
        {
            // The path "counter.COUNT_O" depends on the instance name "counter" given in
            // GenerateStructure, so renaming one without the other breaks this view.
            SystemInterface.AddSignalView("count", "counter.COUNT_O");
            SystemInterface.FormatSignalView("count", SignalFormat.Unsigned);

            return true;
        }

        public override bool GenerateHardwareScripts()
        {
            HardwareScript MyHardwareScript;

            MyHardwareScript = HardwareScripts.NewScript("test");

            MyHardwareScript.SignalView(5, "count");

            // These checks read the "count" view registered in ConfigureSignalViews, so the names
            // must match.
            MyHardwareScript.SignalCheck(8, "count", "8");

            MyHardwareScript.
              Echo(9, "Echo Test");
            MyHardwareScript.
              Pause(9);
            MyHardwareScript.SignalCheck(10, "count", "10");
            MyHardwareScript.SignalView(11, "count");

            return true;
        }
    }
}

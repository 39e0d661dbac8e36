using RapidHDL;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// A user's own simulation design: a source feeds register r1 (with enable), r1 feeds the
    /// resettable register r2, and an AND of both is viewed.
    /// </summary>
    class ShiftDesign : RapidHardware
    {
        public bool RisingEdge = true;

        public override bool ConfigureSettings()
        {
            Settings.RunFromXilinx = false;
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent top)
        {
            RegisterComponent r1 = new RegisterComponent(top, "r1", top.MainClock, 4, RisingEdge, true);
            ResetReg r2 = new ResetReg(top, "r2", top.MainClock, 4, RisingEdge, false, false);
            r2.ResetIn.Join(top.MainReset);
            r2.ResetTo.Join(0);
            SystemInterface.AddSignalSource("d", r1.InputNodes, 0);
            SystemInterface.AddSignalSource("en", r1.EnableNodes, 1);
            r2.InputNodes.Join(r1.OutputNodes);
            SystemInterface.AddSignalView("q1", r1.OutputNodes);
            SystemInterface.AddSignalView("q2", r2.OutputNodes);
            SystemInterface.AddSignalView("and", r1.OutputNodes & r2.OutputNodes);
            return true;
        }

        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript = HardwareScripts.NewScript("shift");
            oScript.SignalOut(1, "en", "1");
            oScript.SignalOut(1, "d", "1100");
            oScript.SignalCheck(1, "q1", "1100");
            oScript.SignalOut(2, "d", "1010");
            oScript.SignalCheck(2, "q1", "1010");
            oScript.SignalCheck(2, "q2", "1100");
            oScript.SignalCheck(2, "and", "0");
            oScript.SignalOut(3, "d", "1111");
            oScript.SignalCheck(3, "q2", "1010");
            oScript.SignalCheck(4, "and", "1");
            return true;
        }

        public int Step(int d)
        {
            SystemInterface.GetSignalSource("d").ValueAsInt = d;
            SystemInterface.SystemControl.Go(1);
            return SystemInterface.GetSignalView("q1").ValueAsInt;
        }
    }

    public class CoreTests
    {
        [Fact]
        public void UserDesignRunsItsScriptInSimulation()
        {
            ShiftDesign hw = new ShiftDesign();
            Assert.True(hw.StartRapidHardware(), hw.Transcript.GetTranscript());
            Assert.True(hw.HardwareScripts.DoScripts(), hw.HardwareScripts.Transcript);
            Assert.DoesNotContain("ERROR", hw.HardwareScripts.Transcript);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RegisterTakesItsInputOnItsEdgeAndHoldsWithEnableLow(bool pbRisingEdge)
        {
            ShiftDesign hw = new ShiftDesign();
            hw.RisingEdge = pbRisingEdge;
            Assert.True(hw.StartRapidHardware());
            hw.SystemInterface.SystemControl.Reset();
            hw.SystemInterface.ApplySignalSourceDefaults();
            Assert.Equal(5, hw.Step(5));
            Assert.Equal(9, hw.Step(9));
            Assert.Equal(5, hw.SystemInterface.GetSignalView("q2").ValueAsInt);
            hw.SystemInterface.GetSignalSource("en").ValueAsInt = 0;
            Assert.Equal(9, hw.Step(3));
            Assert.Equal(9, hw.SystemInterface.GetSignalView("q2").ValueAsInt);
        }
    }
}

/*
 * Drives small user designs through the RapidHDL flow and checks their outputs. A test calls
 * StartRapidHardware, then either runs the hardware scripts or sets signal sources, advances one
 * clock with Go(1) and reads signal views. PartDesign takes its structure from a delegate, so one
 * class serves several one-part tests, while IcarusDesign picks its part by the Part field and
 * runs only in an isolated job. Source and view names tie each structure to its scripts and
 * helpers, so renaming one side breaks the other.
 */
using System;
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
        /// <summary>
        /// Read by GenerateStructure, so it must be set before the hardware is started, as the edge
        /// test does.
        /// </summary>
        public bool RisingEdge = true;

        public override bool ConfigureSettings()
        {
            Settings.RunFromXilinx = false;
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent top)
        {
            // r1 is built with an enable, so its ENABLE_I port exists and the en source below has
            // something to drive.
            RegisterComponent r1 = new RegisterComponent(top, "r1", top.MainClock, 4, RisingEdge, true);
            ResetReg r2 = new ResetReg(top, "r2", top.MainClock, 4, RisingEdge, false, false);
            r2.ResetIn.Join(top.MainReset);
            r2.ResetTo.Join(0);
            SystemInterface.AddSignalSource("d", r1.InputNodes, 0);
            // en defaults to 1, so once ApplySignalSourceDefaults runs r1 loads every cycle until
            // a test drives en low.
            SystemInterface.AddSignalSource("en", r1.EnableNodes, 1);
            // Chaining r1 into r2 makes q2 lag q1 by one cycle, because every register on an edge
            // samples before any of them updates: after d = 5 then 9, q1 is 9 and q2 is 5.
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
            // The script expects q1 to show d in the same cycle d is driven, and q2 to show that
            // value one cycle later.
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

        /// <summary>
        /// Drives d, runs one clock and reads q1 after it, so with enable high the result is d
        /// itself and with enable low it is the held value.
        /// </summary>
        public int Step(int d)
        {
            SystemInterface.GetSignalSource("d").ValueAsInt = d;
            SystemInterface.SystemControl.Go(1);
            return SystemInterface.GetSignalView("q1").ValueAsInt;
        }
    }

    /// <summary>
    /// A user's design of one part, built by Build, with sources a and b and the view out.
    /// </summary>
    class PartDesign : RapidHardware
    {
        /// <summary>
        /// Must be set before StartRapidHardware; GenerateStructure calls it with this design so
        /// the delegate can add sources and views.
        /// </summary>
        public Action<PartDesign, TopLevelComponent> Build;

        public override bool ConfigureSettings()
        {
            Settings.RunFromXilinx = false;
            Settings.UseReset = false;
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent top)
        {
            Build(this, top);
            return true;
        }

        /// <summary>
        /// Fails the calling test with the start transcript as message if start fails, then resets
        /// so each test begins from the reset state.
        /// </summary>
        public static PartDesign Start(Action<PartDesign, TopLevelComponent> poBuild)
        {
            PartDesign hw = new PartDesign { Build = poBuild };
            Assert.True(hw.StartRapidHardware(), hw.Transcript.GetTranscript());
            hw.SystemInterface.SystemControl.Reset();
            return hw;
        }

        /// <summary>
        /// The delegate's structure must provide sources a and b and the view out; the result is
        /// read after one clock.
        /// </summary>
        public int Out(int a, int b)
        {
            SystemInterface.GetSignalSource("a").ValueAsInt = a;
            SystemInterface.GetSignalSource("b").ValueAsInt = b;
            SystemInterface.SystemControl.Go(1);
            return SystemInterface.GetSignalView("out").ValueAsInt;
        }
    }

    /// <summary>A truth table that is 1 for the inputs matching its pattern ('*' either bit).</summary>
    class PatternTable : TruthTableComponent
    {
        string sPattern;

        public PatternTable(Component poParent, string psName, string psPattern) : base(poParent, psName)
        {
            sPattern = psPattern;
            GetTruthTable("PatternTable", 3, 1);
            CreateNodeVector("In", 3, NodeFlowType.Sink);
            CreateNodeVector("Out", 1, NodeFlowType.Source);
        }

        protected override void GenerateTruthTable()
        {
            // The default row gives 0 for every input the pattern row does not match.
            TruthTable.AddTableEntry("default", "0");
            TruthTable.AddTableEntry(sPattern, "1");
        }

        public override bool TransformStructureToVerilog()
        {
            WriteVerilogLookupTable();
            return true;
        }
    }

    /// <summary>
    /// A user's design written as Verilog and run with its script in Icarus (in the isolated job
    /// "icarus"): Part "ram" writes 5 at address 1 and 6 at address 2 and reads address 1;
    /// "compare" compares a 3-bit with a 2-bit input both ways round; "table" is a PatternTable
    /// for 1*1.
    /// </summary>
    class IcarusDesign : RapidHardware
    {
        /// <summary>
        /// Part picks both the structure and the script; Out is passed to VerilogDesign.Paths,
        /// whose settings this design copies.
        /// </summary>
        public string Part, Out;

        public override bool ConfigureSettings()
        {
            Settings.CopySettings(VerilogDesign.Paths(Out));
            Settings.UseReset = false;
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent top)
        {
            if (Part == "ram")
            {
                RAM oRAM = new RAM(top, "ram", top.MainClock, 4, 4, true);
                oRAM.I_ENABLE.Join(1);
                oRAM.I_READ.Join(1);
                SystemInterface.AddSignalSource("addr", oRAM.I_ADDRESS, 0);
                SystemInterface.AddSignalSource("data", oRAM.I_DATA, 0);
                SystemInterface.AddSignalSource("we", oRAM.I_WRITE, 0);
                SystemInterface.AddSignalView("q", oRAM.O_DATA);
            }
            if (Part == "compare")
            {
                CompareGreaterEqual oWide = new CompareGreaterEqual(top, "wide_a", 3, 2);
                CompareGreaterEqual oNarrow = new CompareGreaterEqual(top, "narrow_a", 2, 3);
                SystemInterface.AddSignalSource("a", oWide.InputNodesA, 0);
                SystemInterface.AddSignalSource("b", oWide.InputNodesB, 0);
                oNarrow.InputNodesA.Join(oWide.InputNodesB);
                oNarrow.InputNodesB.Join(oWide.InputNodesA);
                SystemInterface.AddSignalView("ge", oWide.Output);
                SystemInterface.AddSignalView("le", oNarrow.Output);
            }
            if (Part == "table")
            {
                PatternTable oTable = new PatternTable(top, "pattern", "1*1");
                SystemInterface.AddSignalSource("in", oTable.GetNodeVector(".In"), 0);
                SystemInterface.AddSignalView("out", oTable.GetNodeVector(".Out"));
            }
            return true;
        }

        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript = HardwareScripts.NewScript(Part);
            if (Part == "ram")
            {
                oScript.SignalOut(1, "we", "1");
                oScript.SignalOut(1, "addr", "001");
                oScript.SignalOut(1, "data", "0101");
                oScript.SignalOut(2, "addr", "010");
                oScript.SignalOut(2, "data", "0110");
                // The check comes two cycles after the read address is set and expects 0101, so
                // the write to address 2 must leave address 1 intact.
                oScript.SignalOut(3, "we", "0");
                oScript.SignalOut(3, "addr", "001");
                oScript.SignalCheck(5, "q", "0101");
            }
            if (Part == "compare")
            {
                // With a = 100 (4) and b = 11 (3), ge = 4 >= 3 is 1 and le, which is b >= a on the
                // swapped inputs, is 0; a = 001 (1) flips both.
                oScript.SignalOut(1, "a", "100");
                oScript.SignalOut(1, "b", "11");
                oScript.SignalCheck(2, "ge", "1");
                oScript.SignalCheck(2, "le", "0");
                oScript.SignalOut(3, "a", "001");
                oScript.SignalCheck(4, "ge", "0");
                oScript.SignalCheck(4, "le", "1");
            }
            if (Part == "table")
            {
                // 101 matches 1*1, while 001 has a 0 where the pattern fixes a 1, so out takes the
                // default 0.
                oScript.SignalOut(1, "in", "101");
                oScript.SignalCheck(2, "out", "1");
                oScript.SignalOut(3, "in", "001");
                oScript.SignalCheck(4, "out", "0");
            }
            return true;
        }
    }

    public class CoreTests
    {
        [Fact]
        public void UserDesignRunsItsScriptInSimulation()
        {
            ShiftDesign hw = new ShiftDesign();
            Assert.True(hw.StartRapidHardware(), hw.Transcript.GetTranscript());
            // Both asserts must hold, so a check that logs ERROR fails the test even when
            // DoScripts returns true.
            Assert.True(hw.HardwareScripts.DoScripts(), hw.HardwareScripts.Transcript);
            Assert.DoesNotContain("ERROR", hw.HardwareScripts.Transcript);
        }

        /// <summary>
        /// Runs once per clock edge, so both edges must give the same one-cycle behaviour.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RegisterTakesItsInputOnItsEdgeAndHoldsWithEnableLow(bool pbRisingEdge)
        {
            ShiftDesign hw = new ShiftDesign();
            hw.RisingEdge = pbRisingEdge;
            Assert.True(hw.StartRapidHardware());
            hw.SystemInterface.SystemControl.Reset();
            // Applying defaults sets en to 1 so r1 loads on the first Step.
            hw.SystemInterface.ApplySignalSourceDefaults();
            Assert.Equal(5, hw.Step(5));
            Assert.Equal(9, hw.Step(9));
            Assert.Equal(5, hw.SystemInterface.GetSignalView("q2").ValueAsInt);
            // With en low r1 keeps 9 though d is 3, and r2 copies r1's held 9 on the same edge.
            hw.SystemInterface.GetSignalSource("en").ValueAsInt = 0;
            Assert.Equal(9, hw.Step(3));
            Assert.Equal(9, hw.SystemInterface.GetSignalView("q2").ValueAsInt);
        }

        [Fact]
        public void CompareGreaterIsHighOnlyWhenAIsGreater()
        {
            PartDesign hw = PartDesign.Start(delegate (PartDesign d, TopLevelComponent top)
            {
                // a is 3 bits and b 2 bits wide; equal values (2, 2) must give 0, so the
                // comparison is strict.
                CompareGreater oCompare = new CompareGreater(top, "gt", 3, 2);
                d.SystemInterface.AddSignalSource("a", oCompare.GetNodeVector(".InA"), 0);
                d.SystemInterface.AddSignalSource("b", oCompare.GetNodeVector(".InB"), 0);
                d.SystemInterface.AddSignalView("out", oCompare.GetNodeVector(".Out"));
            });
            Assert.Equal(1, hw.Out(5, 2));
            Assert.Equal(0, hw.Out(2, 2));
            Assert.Equal(0, hw.Out(1, 2));
        }

        [Fact]
        public void MergeALUPutsAAboveB()
        {
            PartDesign hw = PartDesign.Start(delegate (PartDesign d, TopLevelComponent top)
            {
                // With a = 2 (10) and b = 5 (101) the output is 10101, which is 0x15, so A fills
                // the bits above B.
                ALUComponent oMerge = new ALUComponent(top, "merge", ALUType.Merge, 2, 3);
                d.SystemInterface.AddSignalSource("a", oMerge.I_A, 0);
                d.SystemInterface.AddSignalSource("b", oMerge.I_B, 0);
                d.SystemInterface.AddSignalView("out", oMerge.O_A);
            });
            Assert.Equal(0x15, hw.Out(2, 5));
        }

        [Fact]
        public void TruthTableEntryWithTwoWildcardsCoversEachInput()
        {
            PartDesign hw = PartDesign.Start(delegate (PartDesign d, TopLevelComponent top)
            {
                PatternTable oTable = new PatternTable(top, "pattern", "1**");
                // a drives In bits 0 to 1 and b bit 2. a is 10 then 11 while b is 1 then 0, so the
                // expected 1 then 0 can only come from the pattern's fixed 1 lying on b's bit.
                d.SystemInterface.AddSignalSource("a", oTable.GetNodeVector(".In")[0, 1], 0);
                d.SystemInterface.AddSignalSource("b", oTable.GetNodeVector(".In")[2, 2], 0);
                d.SystemInterface.AddSignalView("out", oTable.GetNodeVector(".Out"));
            });
            Assert.Equal(1, hw.Out(2, 1));
            Assert.Equal(0, hw.Out(3, 0));
        }

        [Fact]
        public void ResetRegisterWithAsyncResetBuilds()
        {
            PartDesign.Start(delegate (PartDesign d, TopLevelComponent top)
            {
                // Passes as long as the design starts inside PartDesign.Start; no output is
                // checked.
                ResetReg oReg = new ResetReg(top, "r", top.MainClock, 4, true, false, true);
                oReg.ResetTo.Join(9);
                d.SystemInterface.AddSignalSource("a", oReg.InputNodes, 0);
                d.SystemInterface.AddSignalSource("b", oReg.ResetIn, 0);
                d.SystemInterface.AddSignalView("out", oReg.OutputNodes);
            });
        }

        [Theory]
        [InlineData("ram")]
        [InlineData("compare")]
        [InlineData("table")]
        public void PartWrittenAsVerilogRunsItsScriptInIcarus(string psPart)
        {
            // The test asserts only that the completion message appears in the isolated job's
            // output.
            Assert.Contains("Verilog Simulation Complete", VerilogTests.RunIsolated("icarus " + psPart + " " + FpgaTests.Fresh(psPart), 0));
        }
    }
}

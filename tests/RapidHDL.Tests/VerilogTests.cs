using System;
using System.Diagnostics;
using System.IO;
using RapidHDL;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// A pin-framed register: source d through a resettable register to view View. With Job ""
    /// it has no script, so SimulateVerilog only writes the Verilog; "sim" adds a script setting d
    /// at clock 1 and expecting Expect at clock 2, and a second script that pauses before it sets
    /// and checks d, run in Icarus; "asic" adds the Leonardo flow.
    /// The paths point at this checkout's extras and stubs.
    /// </summary>
    class VerilogDesign : PadFrame
    {
        public string Out, Job = "", Expect = "0101", View = "q";

        public static Settings Paths(string psOut)
        {
            string sRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../");
            Settings oSettings = new Settings();
            oSettings.OutputPath = psOut;
            oSettings.InterfaceSourcePath = sRoot + "extras/hdl/pico";
            oSettings.LeonardoPath = sRoot + "stubs/leonardo";
            oSettings.SimulateVerilog = true;
            return oSettings;
        }

        public override bool ConfigureSettings()
        {
            Settings.CopySettings(Paths(Out));
            Settings.SynthASIC = Job == "asic";
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent top)
        {
            ResetReg r = new ResetReg(top, "r", top.MainClock, 4, true, false, false);
            r.ResetIn.Join(top.MainReset);
            r.ResetTo.Join(0);
            SystemInterface.AddSignalSource("d", r.InputNodes, 0);
            SystemInterface.AddSignalView(View, r.OutputNodes);
            AssignPinCLK(1);
            AssignPinRESET(2);
            AssignPinInput("d", 3);
            AssignPinOutput(View, 7);
            AssignPinGND(11);
            AssignPinVDD(12);
            return true;
        }

        public override bool GenerateHardwareScripts()
        {
            if (Job == "") return true;
            HardwareScript oScript = HardwareScripts.NewScript("reg");
            oScript.SignalOut(1, "d", "0101");
            oScript.SignalCheck(2, View, Expect);
            oScript = HardwareScripts.NewScript("pause");
            oScript.Pause(3);
            oScript.SignalOut(5, "d", "0011");
            oScript.SignalCheck(5, View, "0011");
            return true;
        }

        /// <summary>Runs one job (args: Job Expect View Out) for the isolated tests.</summary>
        static int Main(string[] psArgs)
        {
            if (psArgs[0] == "buildserver") return RemoteBuildTests.Job(psArgs[1], psArgs[2], psArgs[3]);
            if (psArgs[0] == "remote") return ServerTests.RemoteJob(psArgs[1], psArgs[2], psArgs[3], psArgs[4] == "start");
            if (psArgs[0] == "window") return FpgaTests.WindowJob(psArgs[1], psArgs[2]);
            if (psArgs[0] == "snn") return SNNTests.StartJob(psArgs[1]);
            if (psArgs[0] == "icarus") return Run(new IcarusDesign { Part = psArgs[1], Out = psArgs[2] });
            return Run(new VerilogDesign { Job = psArgs[0], Expect = psArgs[1], View = psArgs[2], Out = psArgs[3] });
        }

        /// <summary>Starts the design and prints its transcript; 0 when it started.</summary>
        static int Run(RapidHardware hw)
        {
            bool bOK = hw.StartRapidHardware();
            Console.Write(hw.Transcript.GetTranscript());
            return bOK ? 0 : 1;
        }
    }

    /// <summary>
    /// VerilogDesign with two registers each of widths 5, 6 and 7, so some copy a variant past the
    /// first, whichever order they are written in.
    /// </summary>
    class RegisterPairs : VerilogDesign
    {
        public override bool GenerateStructure(TopLevelComponent top)
        {
            int[] aWidths = { 5, 6, 7, 5, 6, 7 };
            for (int i = 0; i < aWidths.Length; i++)
            {
                RegisterComponent r = new RegisterComponent(top, "x" + i, top.MainClock, aWidths[i], true, false);
                r.InputNodes.Join(0);
                SystemInterface.AddSignalView("x" + i, r.OutputNodes);
            }
            return base.GenerateStructure(top);
        }
    }

    /// <summary>The shipped TestMicroCore without its script, so nothing is simulated.</summary>
    class CoreOnly : TestMicroCore
    {
        public override bool GenerateHardwareScripts() { return true; }
    }

    public class VerilogTests
    {
        static RapidHardware Start(RapidHardware hw)
        {
            Assert.True(hw.StartRapidHardware(), hw.Transcript.GetTranscript());
            return hw;
        }

        /// <summary>
        /// The Icarus and Leonardo runs kill every iverilog, vvp and spectrum process they see, so
        /// they run in their own PID namespace, where they see only their own.
        /// </summary>
        internal static string RunIsolated(string psArgs, int piExit)
        {
            ProcessStartInfo oInfo = new ProcessStartInfo("unshare", "-Urpf --mount-proc mono " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RapidHDL.Tests.exe ") + psArgs);
            oInfo.UseShellExecute = false;
            oInfo.RedirectStandardOutput = true;
            oInfo.RedirectStandardError = true;
            Process oProc = Process.Start(oInfo);
            string sOut = oProc.StandardOutput.ReadToEnd() + oProc.StandardError.ReadToEnd();
            oProc.WaitForExit();
            Assert.True(oProc.ExitCode == piExit, sOut);
            return sOut;
        }

        [Fact]
        public void VerilogOfAUserDesignAndOfTestMicroCoreLandsInOutputPath()
        {
            string sOut = FpgaTests.Fresh("gen");
            Assert.True(Start(new VerilogDesign { Out = sOut }).Structure.FileChanged);
            foreach (string sFile in new[] { "rhdl_TopLevelComponent.v", "rhdl_ResetReg.v", "temp/rhdl_ResetReg.v", "TOP.v" })
                Assert.True(File.Exists(Path.Combine(sOut, sFile)), sFile);
            Assert.Contains("verilog work rhdl_ResetReg.v", File.ReadAllText(Path.Combine(sOut, "xst.prj")));

            string sCore = FpgaTests.Fresh("core");
            CoreOnly hw = new CoreOnly();
            hw.ReplaceSettings(VerilogDesign.Paths(sCore));
            hw.Settings.UseTestBus = true;
            Start(hw);
            Assert.Contains("verilog work rhdl_MicroCoreComponent.v", File.ReadAllText(Path.Combine(sCore, "xst.prj")));
            Assert.False(File.Exists(Path.Combine(sCore, "TOP.v")));
        }

        [Fact]
        public void RegistersAlikeShareOneModuleWhateverItsNumber()
        {
            string sOut = FpgaTests.Fresh("alike");
            Start(new RegisterPairs { Out = sOut });
            // the three widths here and the design's three register variants
            Assert.Equal(6, Directory.GetFiles(Path.Combine(sOut, "temp"), "rhdl_RegisterComponent*.v").Length);
        }

        [Fact]
        public void SecondGenerationWithNothingChangedReportsNoChange()
        {
            string sOut = FpgaTests.Fresh("same");
            Start(new VerilogDesign { Out = sOut });
            Assert.False(Start(new VerilogDesign { Out = sOut }).Structure.FileChanged);
        }

        [Theory]
        [InlineData("0101", "q", 0, "Verilog Simulation Complete")]
        [InlineData("0110", "q", 1, "Simulation Failed for TEST_BENCH\nVCD info: dumpfile TEST_BENCH.vcd opened for output.\nERROR:2,q = 0101, expecting 4'b0110")]
        [InlineData("0101", "and", 1, "TOP.v:5: syntax error")]
        public void TestBenchRunsInIcarusAndItsResultReachesTheTranscript(string psExpect, string psView, int piExit, string psText)
        {
            Assert.Contains(psText, RunIsolated("sim " + psExpect + " " + psView + " " + FpgaTests.Fresh("sim"), piExit));
        }

        [Fact]
        public void AsicFlowRunsThroughLeonardoIntoPostSynthesisSimulation()
        {
            string sOut = FpgaTests.Fresh("asic");
            Assert.Contains("Completed ASIC Synthesis\nVerilog Post-Synthesis Simulation Started\nVerilog Post-Synthesis Simulation Complete", RunIsolated("asic 0101 q " + sOut, 0));
            Assert.Contains("module TOP(", File.ReadAllText(Path.Combine(sOut, "TOP_SYNTH.v")));
            Assert.Contains("TEST_BENCH_1.v", File.ReadAllText(Path.Combine(sOut, "TEST_BENCH_SYNTH_1.scr")));
            Assert.True(File.Exists(Path.Combine(sOut, "TEST_BENCH_1.vcd")));
        }
    }
}

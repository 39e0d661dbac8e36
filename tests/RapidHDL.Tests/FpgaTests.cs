using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using RapidHDL;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// The shipped Workbench's start on the FPGA through the stand-ins in stubs/: the Xilinx tools,
    /// PicoCommand (found by Mono at /pico/bin/PicoCommand for c:\pico\bin\PicoCommand) and
    /// libPicoInvoke.so. The build kills every process named like its tools, so it runs in its own
    /// PID namespace.
    /// </summary>
    [Collection("Pico card")]
    public class FpgaTests
    {
        static readonly string sRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../"));

        /// <summary>
        /// Opens the Workbench's window on the stand-ins and clicks through it, printing what it
        /// shows: Step 5, Clock on and off, core_IR set to 5 from the grid and the view read from
        /// the card, Status (its message box), Build Hardware (psDrop: "" or a Verilog file of the
        /// design deleted first, so the stand-in xst can't read it), Reset.
        /// </summary>
        internal static int WindowJob(string psDrop, string psOut)
        {
            Workbench oWorkbench = new Workbench();
            oWorkbench.Settings.OutputPath = psOut + "\\";
            oWorkbench.Settings.InterfaceSourcePath = sRoot + "extras\\hdl\\pico\\";
            oWorkbench.Settings.XilinxToolsPath = sRoot + "stubs\\xilinx\\";
            GuiTests.RunWorkbench(oWorkbench, delegate (Form poForm)
            {
                FSignals oForm = (FSignals)poForm;
                ChipClock oChip = GuiTests.Get<ChipClock>(oForm, "ctlChip");
                Action<string> Show = delegate (string ps) { Console.Write(ps + " " + GuiTests.Get<Control>(oChip, ps).Text + "\n"); };
                GuiTests.Get<NumericUpDown>(oChip, "txtCycles").Value = 5;
                GuiTests.Click(oChip, "cmdStep");
                Show("lblClock");
                GuiTests.Click(oChip, "cmdClock");
                Show("cmdClock");
                GuiTests.Click(oChip, "cmdClock");
                Show("cmdClock");
                GuiTests.Get<TreeView>(oForm, "tvHardware").SelectedNode = GuiTests.Node(oForm, "Signal Sources", "core_IR");
                object oSource = GuiTests.Get<PropertyGrid>(oForm, "pgView").SelectedObject;
                TypeDescriptor.GetProperties(oSource)["ValueAsInt"].SetValue(oSource, 5);
                GuiTests.Click(oChip, "cmdRefresh");
                Console.Write(GuiTests.Node(oForm, "Signal Views", ".TEST_BUS_READ_I").Text + "\n");
                GuiTests.Click(oChip, "cmdStatus");
                Show("cmdStatus");
                if (psDrop != "") File.Delete(Path.Combine(psOut, psDrop));
                GuiTests.Click(oChip, "cmdBuildHardware");
                Show("cmdBuildHardware");
                Show("cmdStatus");
                GuiTests.Click(oChip, "cmdReset");
                Show("lblClock");
                Console.Write(oChip.RapidHardware.Transcript.GetTranscript());
            }, delegate (Form poBox) { Console.Write("box " + GuiTests.Get<string>(poBox, "msgbox_text")); });
            return 0;
        }

        /// <summary>
        /// Makes PicoCommand reachable where Mono looks for c:\pico\bin\PicoCommand. A link left by
        /// another checkout may point nowhere (Mono still sees it as a file), so it is made again
        /// unless it reads as this checkout's stand-in.
        /// </summary>
        internal static void LinkPicoCommand()
        {
            lock (typeof(FpgaTests))
            {
                string sStub = sRoot + "005_RapidHDL/bin/Debug/net48/PicoCommand";
                try { if (File.ReadAllBytes("/pico/bin/PicoCommand").SequenceEqual(File.ReadAllBytes(sStub))) return; }
                catch (IOException) { }
                Directory.CreateDirectory("/pico/bin");
                Process.Start("ln", "-sf " + sStub + " /pico/bin/PicoCommand").WaitForExit();
            }
        }

        /// <summary>
        /// The start-up IO test: writes 55, 0 and 10 to io_test_source and prints what .io_test reads.
        /// </summary>
        internal static void PrintIOTest(RapidHardware hw)
        {
            SignalSource oSource = hw.SystemInterface.GetSignalSource("io_test_source");
            SignalView oView = hw.SystemInterface.GetSignalView(".io_test");
            foreach (int iValue in new int[] { 55, 0, 10 })
            {
                oSource.ValueAsInt = iValue;
                Console.Write("io " + oView.ValueAsInt + "\n");
            }
        }

        internal static string Fresh(string psName)
        {
            LinkPicoCommand();
            string sOut = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rhdl_test_" + psName);
            if (Directory.Exists(sOut)) Directory.Delete(sOut, true);
            return sOut;
        }

        /// <summary>
        /// Runs a shell through poShell's StartExe with redirected output, writing more than a pipe
        /// holds to standard error and then to standard output: all of it comes back, no hang.
        /// </summary>
        internal static void AssertWholeOutputOfALongRun(Type poShell)
        {
            MethodInfo oStartExe = poShell.GetMethod("StartExe", new[] { typeof(string), typeof(string), typeof(string), typeof(bool) });
            Task<object> oRun = Task.Run(() => oStartExe.Invoke(null, new object[] { "sh", Path.GetTempPath(), "-c \"yes e 2>/dev/null | head -c 100000 >&2; yes o 2>/dev/null | head -c 100000\"", true }));
            Assert.True(oRun.Wait(30000), "StartExe hangs");
            Assert.Equal(string.Concat(Enumerable.Repeat("o\n", 50000)) + string.Concat(Enumerable.Repeat("e\n", 50000)), oRun.Result);
        }

        [Fact]
        public void ToolWritingMoreThanAPipeHoldsReturnsItsWholeOutput()
        {
            AssertWholeOutputOfALongRun(typeof(RapidHardware).Assembly.GetType("RapidHDL.ShellControl"));
        }

        [Fact]
        public void WindowStepsClocksWritesAndReadsTheCardShowsStatusRebuildsAndResets()
        {
            string sOutput = VerilogTests.RunIsolated("window \"\" " + Fresh("window"), 0);
            Assert.Contains("lblClock 5\ncmdClock Clock - On\ncmdClock Clock - Off\n.TEST_BUS_READ_I    |     0005\nbox Starting Rapid Hardware\nHardware Generation Complete\nSynthesis Completed\nBitfile Loaded\n", sOutput);
            Assert.Contains("STARTUP IO Test Complete\nSTARTUP IO Test Complete\ncmdStatus Status - OK\n", sOutput);
            Assert.Contains("cmdBuildHardware Hardware Build Complete\ncmdStatus Status - OK\nlblClock 0\n", sOutput);
            Assert.Contains("STARTUP IO Test Complete\nSynthesis Completed\nBitfile Loaded\nSTARTUP IO Test Complete\n", sOutput);
            Assert.True(File.Exists("/pico/bin/cfbase.bit"));
        }

        [Fact]
        public void FailingBuildInTheWindowReportsHardwareError()
        {
            string sOut = Fresh("window_failing");
            string sOutput = VerilogTests.RunIsolated("window rhdl_AndGate.v " + sOut, 0);
            Assert.Contains("cmdBuildHardware Hardware Build Not Ready\ncmdStatus Hardware Error\n", sOutput);
            Assert.Contains("Failed running Synthesis\nxst errors:\nERROR:Xst - cannot read " + sOut + "/xst.prj rhdl_AndGate.v\n", sOutput);
            Assert.False(File.Exists(Path.Combine(sOut, "CFBase.ngd")));
        }
    }
}

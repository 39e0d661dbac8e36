using System;
using System.Diagnostics;
using System.IO;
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
    public class FpgaTests
    {
        static readonly string sRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../"));

        /// <summary>
        /// Starts the Workbench's default design with the Workbench's settings, the stand-in tools
        /// ("" or a folder whose xst fails) and output to psOut; then runs the start-up IO test.
        /// </summary>
        internal static int WorkbenchJob(string psTools, string psOut)
        {
            Workbench oWorkbench = new Workbench();
            RapidHardware hw = oWorkbench["default"];
            hw.ReplaceSettings(oWorkbench.Settings);
            hw.Settings.OutputPath = psOut + "\\";
            hw.Settings.InterfaceSourcePath = sRoot + "extras\\hdl\\pico\\";
            hw.Settings.XilinxToolsPath = psTools == "" ? sRoot + "stubs\\xilinx\\" : psTools;
            bool bOK = hw.StartRapidHardware();
            Console.Write(hw.Transcript.GetTranscript());
            if (!bOK) return 1;
            SignalSource oSource = hw.SystemInterface.GetSignalSource("io_test_source");
            SignalView oView = hw.SystemInterface.GetSignalView(".io_test");
            foreach (int iValue in new int[] { 55, 0, 10 })
            {
                oSource.ValueAsInt = iValue;
                Console.Write("io " + oView.ValueAsInt + "\n");
            }
            return 0;
        }

        static string Fresh(string psName)
        {
            if (!File.Exists("/pico/bin/PicoCommand"))
            {
                Directory.CreateDirectory("/pico/bin");
                Process.Start("ln", "-sf " + sRoot + "stubs/pico/PicoCommand /pico/bin/PicoCommand").WaitForExit();
            }
            string sOut = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rhdl_test_" + psName);
            if (Directory.Exists(sOut)) Directory.Delete(sOut, true);
            return sOut;
        }

        [Fact]
        public void WorkbenchBuildsLoadsAndRunsOnTheCard()
        {
            string sOut = Fresh("workbench");
            string sTranscript = VerilogTests.RunIsolated("workbench \"\" " + sOut, 0);
            Assert.Contains("Hardware Generation Complete\nSynthesis Completed\nBitfile Loaded\n", sTranscript);
            Assert.Contains("io 55\nio 0\nio 10\n", sTranscript);
            Assert.True(File.Exists("/pico/bin/cfbase.bit"));
        }

        [Fact]
        public void FailingToolStopsTheBuild()
        {
            string sOut = Fresh("failing");
            string sTools = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rhdl_test_tools/");
            Directory.CreateDirectory(sTools);
            foreach (string sTool in new string[] { "ise.exe", "ngdbuild", "map", "par", "bitgen" })
                File.Copy(sRoot + "stubs/xilinx/" + sTool, sTools + sTool, true);
            File.WriteAllText(sTools + "xst", "#!/bin/sh\necho 'ERROR:Xst - top module CFBase not found' > CFBase.srp\n");
            Process.Start("chmod", "+x " + sTools + "xst").WaitForExit();
            string sTranscript = VerilogTests.RunIsolated("workbench " + sTools + " " + sOut, 1);
            Assert.Contains("xst errors:\nERROR:Xst - top module CFBase not found", sTranscript);
            Assert.False(File.Exists(Path.Combine(sOut, "CFBase.ngd")));
        }
    }
}

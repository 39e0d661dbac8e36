using System;
using System.Diagnostics;
using System.IO;
using RapidHDL;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// The local hardware chain through the stand-ins in stubs/: the Xilinx tools, PicoCommand (found by
    /// Mono at /pico/bin/PicoCommand for c:\pico\bin\PicoCommand) and libPicoInvoke.so.
    /// </summary>
    public class FpgaTests
    {
        static readonly string sStubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/"));

        static string BuildFolder(string psVerilogFile)
        {
            string sOut = AppDomain.CurrentDomain.BaseDirectory + "fpga-" + psVerilogFile + "/";
            Directory.CreateDirectory(sOut);
            File.WriteAllText(sOut + "top.v", "module CFBase(input CLK_I);\nendmodule\n");
            XilinxTools.StartXSTScript(sOut);
            XilinxTools.AddXSTScript(psVerilogFile);
            XilinxTools.CompleteXSTScript();
            return sOut;
        }

        [Fact]
        public void BuildLoadStartAndIOTestOnTheCard()
        {
            string sOut = BuildFolder("top.v");
            Assert.Equal("", XilinxTools.LaunchXilinxBuild(sStubs + "xilinx/", sOut, "CFBase", "xc4vlx25-sf363-12", true, ""));

            if (!File.Exists("/pico/bin/PicoCommand"))
            {
                Directory.CreateDirectory("/pico/bin");
                Process.Start("ln", "-sf " + sStubs + "pico/PicoCommand /pico/bin/PicoCommand").WaitForExit();
            }
            Assert.True(XilinxTools.UploadBitFile(sOut, "CFBase"));

            RapidHardware oHardware = new RapidHardware();
            Settings oSettings = new Settings();
            oSettings.RunFromXilinx = true;
            oSettings.SkipVerilogGeneration = true;
            oSettings.UseReset = false;
            oHardware.ReplaceSettings(oSettings);
            Assert.True(oHardware.StartRapidHardware());
            Assert.Contains("CFBase.bit\ncfbase.bit\n", oHardware.Transcript.GetTranscript());

            SignalSource oSource = oHardware.SystemInterface.GetSignalSource("io_test_source");
            SignalView oView = oHardware.SystemInterface.GetSignalView(".io_test");
            foreach (int iValue in new int[] { 55, 0, 10 })
            {
                oSource.ValueAsInt = iValue;
                Assert.Equal(iValue, oView.ValueAsInt);
            }
        }

        [Fact]
        public void FailingToolStopsTheBuild()
        {
            string sOut = BuildFolder("missing.v");
            string sResult = XilinxTools.LaunchXilinxBuild(sStubs + "xilinx/", sOut, "CFBase", "xc4vlx25-sf363-12", true, "");
            Assert.StartsWith("xst errors:\nERROR:Xst", sResult);
            Assert.False(File.Exists(sOut + "CFBase.ngd"));
        }
    }
}

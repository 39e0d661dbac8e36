using System.IO;
using NegBinary;
using RapidHDL;
using Xunit;

namespace RapidHDL.Tests
{
    public class NegBinaryTests
    {
        /// <summary>
        /// Both designs of the NegBinary workbench, each on its own settings with the FPGA, ASIC,
        /// Verilog and remote-build paths switched off: PINS.v is written, the script passes on
        /// the truth table, and a wrong expected value fails.
        /// </summary>
        [Fact]
        public void EachDesignStartsAndItsScriptChecksItsTable()
        {
            NegBinaryWorkbench oBench = new NegBinaryWorkbench();
            Assert.Equal(new string[] { "multiplier", "converter" }, oBench.RapidHardwares.Keys);
            foreach (RapidHardware oHardware in oBench.RapidHardwares.Values)
            {
                Settings oSettings = oHardware.Settings;
                oHardware.ConfigureSettings();
                oSettings.RunFromXilinx = oSettings.SynthASIC = oSettings.SimulateVerilog = oSettings.BuildRemote = false;
                string sPins = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "negbinary-" + oHardware.GetType().Name)).FullName, "PINS.v");
                File.Delete(sPins);
                oSettings.OutputPath = Path.GetDirectoryName(sPins);
                oHardware.ReplaceSettings(oSettings);

                Assert.True(oHardware.StartRapidHardware(), oHardware.Transcript.GetTranscript());
                Assert.Contains("PadOut PIN21(", File.ReadAllText(sPins));
                Assert.True(oHardware.HardwareScripts.DoScripts(true, true), oHardware.HardwareScripts.Transcript);

                oHardware.HardwareScripts["test"].SignalCheck(40, oHardware is NegBinaryPadFrame ? "O_MUL" : "O_RESULT", "1");
                Assert.False(oHardware.HardwareScripts.DoScripts(true, true));
                Assert.Contains("40 : ERROR: expected", oHardware.HardwareScripts.Transcript);
            }
        }
    }
}

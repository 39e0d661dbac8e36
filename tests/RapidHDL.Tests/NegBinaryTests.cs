/*
 * Tests the negabinary designs. NegBinaryAddDesign connects a 3-digit adder between sources a and
 * b and a view sum, and its script adds 5 and -2. The workbench test starts each of the
 * workbench's two designs with the heavy build paths turned off. It checks that PINS.v is written
 * and that the script passes. It then adds a wrong check and requires the run to fail.
 */
using System.IO;
using NegBinary;
using RapidHDL;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// A three-digit negabinary adder between two sources and a view, with a script that adds 5
    /// and -2.
    /// </summary>
    class NegBinaryAddDesign : RapidHardware
    {
        public override bool ConfigureSettings()
        {
            Settings.RunFromXilinx = false;
            // Runs without a reset.
            Settings.UseReset = false;
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent top)
        {
            NegBinaryAdd oAdder = new NegBinaryAdd(top, "add", 3);
            // Both inputs start at 000 until the script drives them.
            SystemInterface.AddSignalSource("a", oAdder.InputANodes, "000");
            SystemInterface.AddSignalSource("b", oAdder.InputBNodes, "000");
            SystemInterface.AddSignalView("sum", oAdder.OutputNodes);
            return true;
        }

        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript = HardwareScripts.NewScript("add");
            // In base -2, 5 is 101, since 4 + 1. -2 is 010. Both are set at clock 1.
            oScript.SignalOut(1, "a", Convert.LongToNegBinary(5, 3));
            oScript.SignalOut(1, "b", Convert.LongToNegBinary(-2, 3));
            // Checked at clock 2, a clock after the inputs are set. 3 is 111 in base -2, since 4 -
            // 2 + 1, padded to seven digits.
            oScript.SignalCheck(2, "sum", Convert.LongToNegBinary(3, 7));
            return true;
        }
    }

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
            // The designs are expected under exactly these keys, in this order.
            Assert.Equal(new string[] { "multiplier", "converter" }, oBench.RapidHardwares.Keys);
            foreach (RapidHardware oHardware in oBench.RapidHardwares.Values)
            {
                Settings oSettings = oHardware.Settings;
                oHardware.ConfigureSettings();
                oSettings.RunFromXilinx = oSettings.SynthASIC = oSettings.SimulateVerilog = oSettings.BuildRemote = false;
                string sPins = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "negbinary-" + oHardware.GetType().Name)).FullName, "PINS.v");
                // Deleted first, so finding the pin line afterwards proves this start wrote the
                // file.
                File.Delete(sPins);
                // Each design gets its own temp folder, named after its type, so the two runs
                // don't share outputs.
                oSettings.OutputPath = Path.GetDirectoryName(sPins);
                oHardware.ReplaceSettings(oSettings);

                Assert.True(oHardware.StartRapidHardware(), oHardware.Transcript.GetTranscript());
                Assert.Contains("PadOut PIN21(", File.ReadAllText(sPins));
                Assert.True(oHardware.HardwareScripts.DoScripts(true, true), oHardware.HardwareScripts.Transcript);

                // Adds a check expecting 1 at clock 40. O_MUL is used for the pad-frame design and
                // O_RESULT otherwise. The run must now fail and report clock 40.
                oHardware.HardwareScripts["test"].SignalCheck(40, oHardware is NegBinaryPadFrame ? "O_MUL" : "O_RESULT", "1");
                Assert.False(oHardware.HardwareScripts.DoScripts(true, true));
                Assert.Contains("40 : ERROR: expected", oHardware.HardwareScripts.Transcript);
            }
        }

        [Fact]
        public void AdderOfThreeDigitsGivesTheSum()
        {
            NegBinaryAddDesign hw = new NegBinaryAddDesign();
            Assert.True(hw.StartRapidHardware(), hw.Transcript.GetTranscript());
            Assert.True(hw.HardwareScripts.DoScripts(true, true), hw.HardwareScripts.Transcript);
            // The transcript must also be free of any error line.
            Assert.DoesNotContain("ERROR", hw.HardwareScripts.Transcript);
        }
    }
}

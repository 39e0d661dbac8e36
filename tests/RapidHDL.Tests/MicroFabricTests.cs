/*
 * Runs the MicroFabric design from the checkout root. The constructor moves the current directory
 * there so relative program paths resolve, and Dispose moves it back. xUnit builds a new instance
 * for each test, so every test gets this switch. Local runs the design's own settings and then
 * overrides the card choice, the remote server and Verilog generation. The tests cover the
 * workbench window, the test script, the trace's program lines, and a compile error.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using MicroFabric;
using _MicroFabric;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// The 001 design run from the checkout, as its README start does (it reads
    /// 001_MicroFabric/extras/*.rasm from there), on its own settings but with the local card
    /// stand-in in place of the FPGA server and no build.
    /// </summary>
    [Collection("Pico card")]
    public class MicroFabricTests : IDisposable
    {
        /// <summary>
        /// Saved when the instance is created, before the constructor changes the directory.
        /// </summary>
        string sCwd = Directory.GetCurrentDirectory();

        public MicroFabricTests()
        {
            // Five levels up from the output directory is the checkout root.
            Directory.SetCurrentDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(sCwd);
        }

        static ToplevelHardware Local(ToplevelHardware hw, bool pbCard)
        {
            // The design's own settings are applied first, so the overrides that follow win.
            // ReplaceSettings then installs the changed settings.
            hw.ConfigureSettings();
            hw.Settings.RunFromXilinx = pbCard;
            hw.Settings.RemoteFPGAServer = "";
            hw.Settings.SkipVerilogGeneration = true;
            hw.ReplaceSettings(hw.Settings);
            return hw;
        }

        [Fact]
        public void WorkbenchOpensTheWindowOnTheFabric()
        {
            MicroFabricWorkbench oBench = new MicroFabricWorkbench();
            Local((ToplevelHardware)oBench["default"], true);
            string sPane = null;
            bool bMicro = false;
            // One idle pass reads the first open form's pane and whether the micro-step button is
            // visible, then closes it so ShowWorkbench can return.
            EventHandler oIdle = delegate
            {
                foreach (Form oForm in Application.OpenForms)
                {
                    sPane = GuiTests.Get<TextViewer>(oForm, "ctlTextView").Text;
                    bMicro = GuiTests.Get<Button>(GuiTests.Get<ChipClock>(oForm, "ctlChip"), "cmdMicroStep").Visible;
                    oForm.Close();
                    return;
                }
            };
            Application.Idle += oIdle;
            try { oBench.ShowWorkbench(); }
            finally { Application.Idle -= oIdle; }
            Assert.StartsWith("Starting Rapid Hardware", sPane);
            Assert.EndsWith("STARTUP IO Test Complete", sPane.Trim());
            Assert.True(bMicro);
        }

        [Fact]
        public void TestScriptShows30CyclesOfSignalsFromTheCard()
        {
            ToplevelHardware hw = Local(new ToplevelHardware(), true);
            Assert.True(hw.StartRapidHardware(), hw.Transcript.GetTranscript());
            Assert.True(hw.HardwareScripts.DoScripts(true));
            string sScript = hw.HardwareScripts.Transcript;
            // The script runs through cycle 29 and no further, which is 30 cycles counted from 0.
            Assert.Contains("with no reset", sScript);
            Assert.Contains("29 : PC_OUT = {", sScript);
            Assert.DoesNotContain("30 :", sScript);
            Assert.EndsWith("Completed Script: test", sScript.Trim());
        }

        [Fact]
        public void TraceShowsTheProgramLineOfTheAddress()
        {
            ToplevelHardware hw = Local(new ToplevelHardware(), false);
            Assert.True(hw.StartRapidHardware(), hw.Transcript.GetTranscript());
            MicroTraceData oData = hw.GetMicroTraceData();
            Assert.NotNull(hw.SystemInterface.GetSignalView(oData.IRView));
            Assert.NotNull(hw.SystemInterface.GetSignalView(oData.PCView));
            MicroTrace oTrace = new MicroTrace();
            oTrace.CreateControl();
            // Loads the program text, address-to-line map, breakpoints and op codes from the
            // design into the trace control.
            oTrace.SetProgramData(oData.ProgramText, oData.AddressToLine, oData.Breakpoints, oData.OpCodes);
            // SetAddress returns the program line for an address, here for addresses 0, 2, 3 and
            // 101.
            Assert.Equal("JMP_EQI GOT_WORD", oTrace.SetAddress(0));
            Assert.Equal("BREAK", oTrace.SetAddress(2));
            Assert.Equal("LOAD_A_QI", oTrace.SetAddress(3));
            Assert.Equal("JMP RAM_START", oTrace.SetAddress(101));
        }

        [Fact]
        public void UnknownOpIsReportedWithItsLine()
        {
            ProgramTable oProgram = new ProgramTable(new QuickFabricTable());
            Exception e = Assert.Throws<Exception>(() => oProgram.CompileStreamToROM(
                new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes("START:\nLOAD_A_B 5\nJMP START\n")))));
            Assert.Equal("ERROR: Op Code {LOAD_A_B} is unrecognized.  Line - 2\n", e.Message);
        }
    }
}

/*
 * Drives the panel program's main form end to end: each test hands RunPanel a delegate that runs
 * once the form is shown and its message loop goes idle, and the form is closed after it. RunPanel
 * first writes and uploads a bit file, then runs the form with the checkout root as working folder
 * and restores the old folder afterwards. Type puts a command in the chip console and fires its
 * private Enter handler, returning the whole console text. Write fills an IO panel and clicks its
 * write button, returning the value label. Errors raised inside the delegate are rethrown once
 * Application.Run returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RapidHDL;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// The panel program's Form1 on DemoStateMachine, which runs on the card (the stand-ins in stubs/).
    /// </summary>
    public class PanelTests
    {
        /// <summary>
        /// Loads a bit file on the card as cfbase.bit, then shows Form1 from the checkout (the design's
        /// own settings take their folders from the working folder) and runs the action once its
        /// message loop is idle.
        /// </summary>
        static void RunPanel(Action<Form1> paAct)
        {
            // sCwd is saved so that the finally block can restore the working folder that the
            // other tests run in.
            string sOut = AppDomain.CurrentDomain.BaseDirectory, sCwd = Directory.GetCurrentDirectory();
            // Five folders above the test output is taken as the checkout root.
            string sRoot = Path.GetFullPath(Path.Combine(sOut, "../../../../../"));
            FpgaTests.LinkPicoCommand();
            // The content only marks the file; UploadBitFile is given the folder and the name
            // without its extension.
            File.WriteAllText(Path.Combine(sOut, "CFBase.bit"), "panel");
            XilinxTools.UploadBitFile(sOut, "CFBase");

            Exception oError = null;
            Form1 oForm = new Form1();
            EventHandler oIdle = delegate
            {
                // Idle fires many times, both before the form shows and after the action has run;
                // the Tag check makes the action run once.
                if (!oForm.Visible || oForm.Tag != null) return;
                oForm.Tag = "done";
                // An exception here would otherwise escape into the message loop, so it is kept
                // and rethrown on the test thread.
                try { paAct(oForm); }
                catch (Exception e) { oError = e; }
                // Closing the form ends Application.Run.
                oForm.Close();
            };
            // The handler is attached before Run so that the first idle is caught; the finally
            // detaches it so that later tests never call a handler bound to a closed form.
            Application.Idle += oIdle;
            Directory.SetCurrentDirectory(sRoot);
            try { Application.Run(oForm); }
            finally { Application.Idle -= oIdle; Directory.SetCurrentDirectory(sCwd); }
            if (oError != null) throw new Exception("in the window", oError);
            // If the form closed before it was ever idle and visible, Tag stays null and the test
            // fails here instead of passing without running the action.
            Assert.Equal("done", oForm.Tag);
        }

        static string Type(Form1 po, string psCommand)
        {
            ChipConsole oConsole = GuiTests.Get<ChipConsole>(po, "chipConsole1");
            GuiTests.Get<TextBox>(oConsole, "txtInput").Text = psCommand;
            // The private handler is called directly, with a null sender and an Enter key event,
            // as a key press in the box would call it.
            typeof(ChipConsole).GetMethod("txtInput_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oConsole, new object[] { null, new KeyEventArgs(Keys.Enter) });
            // The whole console text is returned, so callers match the reply with StartsWith,
            // EndsWith or Contains.
            return GuiTests.Get<TextBox>(oConsole, "txtConsole").Text;
        }

        static string Write(Form1 po, string psIO, string psValue)
        {
            IO oIO = GuiTests.Get<IO>(po, psIO);
            GuiTests.Get<TextBox>(oIO, "txtInput").Text = psValue;
            GuiTests.Get<Button>(oIO, "cmdWrite").PerformClick();
            // The label shows either the value read back or an error text such as "Non-Numeric
            // Input".
            return GuiTests.Get<Label>(oIO, "lblValue").Text;
        }

        [Fact]
        public void PanelStartsTheDesignOnTheCardAndBindsItsPanels()
        {
            RunPanel(delegate (Form1 poForm)
            {
                string sConsole = GuiTests.Get<TextBox>(GuiTests.Get<ChipConsole>(poForm, "chipConsole1"), "txtConsole").Text;
                Assert.StartsWith("Starting Rapid Hardware\r\nHardware Generation Complete\r\nCFBase.bit\r\ncfbase.bit\r\n", sConsole);
                Assert.EndsWith("STARTUP IO Test Complete", sConsole.Trim());
                Assert.Equal("Go", GuiTests.Get<Label>(GuiTests.Get<IO>(poForm, "io3"), "lblSignalName").Text);
                Assert.Equal("??", Write(poForm, "ioAddr", "7"));
            });
        }

        [Fact]
        public void ConsoleClocksResetsAndShowsTheInterfaceAndTranscript()
        {
            RunPanel(delegate (Form1 poForm)
            {
                RapidHardware oHardware = GuiTests.Get<DemoStateMachine>(poForm, "oHardware");
                Assert.EndsWith("\r\n\r\nClock(5) - 5", Type(poForm, "g 5"));
                Assert.EndsWith("Reset", Type(poForm, "r"));
                Assert.Equal(0, oHardware.FPGAInterface.ClockCycles);
                Assert.StartsWith("Inputs:\r\n  enable", Type(poForm, "d"));
                Assert.Equal(oHardware.Transcript.GetTranscript().Replace("\n", "\r\n"), Type(poForm, "t"));
            });
        }

        [Fact]
        public void IOPanelWriteIsReadByAViewAfterAClock()
        {
            RunPanel(delegate (Form1 poForm)
            {
                string sCount = "count".PadRight(25) + "00000000000001";
                Type(poForm, "r");
                Assert.DoesNotContain(sCount, Type(poForm, "d"));
                Assert.Equal("1", Write(poForm, "io3", "1"));
                // The write to io3 shows on the count view only after a clock.
                Assert.Contains(sCount, Type(poForm, "g 1"));
            });
        }

        [Fact]
        public void ButtonOpensTheSignalsWindowOnTheSameHardware()
        {
            RunPanel(delegate (Form1 poForm)
            {
                GuiTests.Get<Button>(poForm, "button1").PerformClick();
                FSignals oSignals = (FSignals)Application.OpenForms[1];
                Assert.Same(GuiTests.Get<DemoStateMachine>(poForm, "oHardware"), GuiTests.Get<ChipClock>(oSignals, "ctlChip").RapidHardware);
                Assert.Equal("Status - OK", GuiTests.Get<Button>(GuiTests.Get<ChipClock>(oSignals, "ctlChip"), "cmdStatus").Text);
                oSignals.Close();
            });
        }

        [Fact]
        public void UnknownCommandAndNonNumericInputAreReported()
        {
            RunPanel(delegate (Form1 poForm)
            {
                Assert.Equal("Error -> 'x 5'\r\nDetail -> Invalid Input", Type(poForm, "X  5"));
                Assert.Equal("Non-Numeric Input", Write(poForm, "io3", "abc"));
                // The rejected text leaves the source Go at 1.
                Assert.Equal(1, GuiTests.Get<DemoStateMachine>(poForm, "oHardware").SystemInterface.GetSignalSource("Go").ValueAsInt);
            });
        }
    }
}

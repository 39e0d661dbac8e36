using System;
using System.IO;
using System.Linq;
using RapidHDL;
using SNNHardwareInterface;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>The SNN design with its own settings, output to a folder of the test's.</summary>
    class SNNStart : SNNHardware
    {
        public string Out;

        public override bool ConfigureSettings()
        {
            base.ConfigureSettings();
            Settings.OutputPath = Out;
            return true;
        }
    }

    /// <summary>
    /// 002 SNNHardwareInterface on the card stand-in (libPicoInvoke.so), which loops back its IO
    /// FIFO and does not run the network.
    /// </summary>
    [Collection("Pico card")]
    public class SNNTests
    {
        static readonly string sRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../"));

        /// <summary>
        /// The start (build on the stand-ins, which kills tools by name, so run isolated) from the
        /// checkout, as the README's command does, then the window's Initialize.
        /// </summary>
        internal static int StartJob(string psOut)
        {
            Directory.SetCurrentDirectory(sRoot);
            SNNStart hw = new SNNStart { Out = psOut };
            hw.StartRapidHardware();
            FSignals oForm = new FSignals();
            oForm.Initialize(hw);
            Console.Write(hw.Transcript.GetTranscript());
            Console.Write("dashboard in " + oForm.Controls.Find("CTLSNNDashboard", true)[0].Parent.GetType().Name);
            return 0;
        }

        [Fact]
        public void StartOpensTheWindowWithTheDashboardDocked()
        {
            string sTranscript = VerilogTests.RunIsolated("snn " + FpgaTests.Fresh("snn"), 0);
            Assert.Contains("Hardware Generation Complete\nSynthesis Completed\nBitfile Loaded\n", sTranscript);
            Assert.Contains("STARTUP IO Test Complete", sTranscript);
            Assert.Contains("dashboard in SplitterPanel", sTranscript);
        }

        /// <summary>
        /// The card's FIFO holds SNN.rasm's replies to IO test events 1-8 (one 24-word read; more
        /// at once overflow IOInterface's 12 packets): E_OUT (data 0-31, 0 at 32-33, QT =
        /// IOTEST_REPLY 6 at 34-39) in three 14-bit words tagged 1, 2, 3.
        /// </summary>
        [Fact]
        public void IOTestButtonCollectsTheRepliesOnTheCard()
        {
            ushort[] uaReplies = new ushort[24];
            for (uint i = 0; i < 8; i++)
            {
                uaReplies[3 * i] = (ushort)(0x4000 | i + 1);
                uaReplies[3 * i + 1] = 0x8000;
                uaReplies[3 * i + 2] = 0xC000 | 6 << 6;
            }
            global::PicoInterface.PicoIO.WriteArray(uaReplies, 24);

            CTLSNNDashboard oDashboard = new CTLSNNDashboard();
            oDashboard.SetRapidHardware(new SNNHardware());
            GuiTests.Click(oDashboard, "button3");
            Assert.Equal(Enumerable.Range(1, 8), IOSpikingNetwork.IOTestList.OrderBy(i => i));
        }
    }
}

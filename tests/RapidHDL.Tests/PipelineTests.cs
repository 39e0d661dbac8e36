/*
 * Runs two shipped pipeline designs in simulation through the system interface. Start swaps in
 * default settings with the test bus on, starts the hardware, then resets it and applies the
 * sources' defaults. Each test then sets inputs, clocks with Go(1) and reads views by name. Inputs
 * set before a Go are taken on that clock, and views read after it show the registered result.
 */
using RapidHDL;
using Xunit;

namespace RapidHDL.Tests
{
    public class PipelineTests
    {
        /// <summary>
        /// Starts a shipped design on default settings, which simulate it, with the test bus it
        /// joins.
        /// </summary>
        static RapidHardware Start(RapidHardware hw)
        {
            Settings oSettings = new Settings();
            oSettings.UseTestBus = true;
            hw.ReplaceSettings(oSettings);
            // The transcript is the assertion message, so a failed start shows why it failed.
            Assert.True(hw.StartRapidHardware(), hw.Transcript.GetTranscript());
            hw.SystemInterface.SystemControl.Reset();
            // Applying the defaults after Reset starts every source from its declared value.
            hw.SystemInterface.ApplySignalSourceDefaults();
            return hw;
        }

        static int View(RapidHardware hw, string psName)
        {
            return hw.SystemInterface.GetSignalView(psName).ValueAsInt;
        }

        [Fact]
        public void BufferStallsWhenFullAndKeepsOrder()
        {
            RapidHardware hw = Start(new TestPipeLineBuffer());
            SystemInterface si = hw.SystemInterface;
            // With stall_i held at 1 the buffer cannot drain, so words 1, 2 and 3 collect in it,
            // and stall_o rises only after the third is taken.
            si.SetSignal("stall_i", 1);
            si.SetSignal("data_ready_i", 1);
            si.SetSignal("data_i", 1);
            si.SystemControl.Go(1);
            Assert.Equal(0, View(hw, "stall_o"));
            si.SetSignal("data_i", 2);
            si.SystemControl.Go(1);
            Assert.Equal(0, View(hw, "stall_o"));
            si.SetSignal("data_i", 3);
            si.SystemControl.Go(1);
            Assert.Equal(1, View(hw, "stall_o"));
            // Word 4 waits upstream while the buffer stalls.
            si.SetSignal("data_i", 4);
            si.SystemControl.Go(1);
            // Clearing both inputs lets the buffer drain one word per clock. data_o shows 1, then
            // 2, then 3, and data_ready_o falls after the third, so word 4 was never taken.
            si.SetSignal("data_ready_i", 0);
            si.SetSignal("stall_i", 0);
            Assert.Equal(1, View(hw, "data_o"));
            si.SystemControl.Go(1);
            Assert.Equal(2, View(hw, "data_o"));
            si.SystemControl.Go(1);
            Assert.Equal(3, View(hw, "data_o"));
            Assert.Equal(1, View(hw, "data_ready_o"));
            si.SystemControl.Go(1);
            Assert.Equal(0, View(hw, "data_ready_o"));
        }

        [Fact]
        public void AssemblerPutsThePacketTogetherInOrder()
        {
            RapidHardware hw = Start(new TestPipelineSerialAssembler());
            SystemInterface si = hw.SystemInterface;
            si.SetSignal("data_ready_i", 1);
            // A packet's tail (indices 2, 3) before its start is dropped.
            foreach (int iWord in new int[] { 0xB, 0xC, 0x1, 0x6, 0xB, 0xE })
            {
                // data_ready_o stays 0 for every word fed in, and rises only after the last one.
                Assert.Equal(0, View(hw, "data_ready_o"));
                si.SetSignal("data_i", iWord);
                si.SystemControl.Go(1);
            }
            si.SetSignal("data_ready_i", 0);
            Assert.Equal(1, View(hw, "data_ready_o"));
            Assert.Equal(0xB9, View(hw, "data_o"));
            // The ready flag lasts one clock.
            si.SystemControl.Go(1);
            Assert.Equal(0, View(hw, "data_ready_o"));
        }
    }
}

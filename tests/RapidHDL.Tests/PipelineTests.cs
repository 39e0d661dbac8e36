using RapidHDL;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// A two-deep PipelineBuffer with its buses on signal sources and views.
    /// </summary>
    class BufferDesign : RapidHardware
    {
        public override bool ConfigureSettings()
        {
            Settings.RunFromXilinx = false;
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent top)
        {
            PipelineBuffer oBuffer = new PipelineBuffer(top, "buffer", top.MainClock, top.MainReset, 4, 2);
            SystemInterface.AddSignalSource("data_i", oBuffer.InputBus.Data, 0);
            SystemInterface.AddSignalSource("ready_i", oBuffer.InputBus.DataReady, 0);
            SystemInterface.AddSignalSource("stall_i", oBuffer.OutputBus.Stall, 0);
            SystemInterface.AddSignalView("data_o", oBuffer.OutputBus.Data);
            SystemInterface.AddSignalView("ready_o", oBuffer.OutputBus.DataReady);
            SystemInterface.AddSignalView("stall_o", oBuffer.InputBus.Stall);
            return true;
        }
    }

    /// <summary>
    /// A PipelineSerialAssembler of four 2-bit words, each with its index in bits 2..3.
    /// </summary>
    class AssemblerDesign : RapidHardware
    {
        public override bool ConfigureSettings()
        {
            Settings.RunFromXilinx = false;
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent top)
        {
            PipelineSerialAssembler oAssembler = new PipelineSerialAssembler(top, "assembler", top.MainClock, top.MainReset, 4, 2, 2, 4);
            SystemInterface.AddSignalSource("data_i", oAssembler.InputBus.Data, 0);
            SystemInterface.AddSignalSource("ready_i", oAssembler.InputBus.DataReady, 0);
            SystemInterface.AddSignalSource("stall_i", oAssembler.OutputBus.Stall, 0);
            SystemInterface.AddSignalView("data_o", oAssembler.OutputBus.Data);
            SystemInterface.AddSignalView("ready_o", oAssembler.OutputBus.DataReady);
            return true;
        }
    }

    public class PipelineTests
    {
        static RapidHardware Start(RapidHardware hw)
        {
            Assert.True(hw.StartRapidHardware(), hw.Transcript.GetTranscript());
            hw.SystemInterface.SystemControl.Reset();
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
            RapidHardware hw = Start(new BufferDesign());
            SystemInterface si = hw.SystemInterface;
            si.SetSignal("stall_i", 1);
            si.SetSignal("ready_i", 1);
            si.SetSignal("data_i", 1);
            si.SystemControl.Go(1);
            Assert.Equal(0, View(hw, "stall_o"));
            si.SetSignal("data_i", 2);
            si.SystemControl.Go(1);
            Assert.Equal(1, View(hw, "stall_o"));
            // Word 3 waits upstream while the buffer stalls.
            si.SetSignal("data_i", 3);
            si.SystemControl.Go(1);
            si.SetSignal("ready_i", 0);
            si.SetSignal("stall_i", 0);
            Assert.Equal(1, View(hw, "data_o"));
            si.SystemControl.Go(1);
            Assert.Equal(2, View(hw, "data_o"));
            Assert.Equal(1, View(hw, "ready_o"));
            si.SystemControl.Go(1);
            Assert.Equal(0, View(hw, "ready_o"));
        }

        [Fact]
        public void AssemblerPutsThePacketTogetherInOrder()
        {
            RapidHardware hw = Start(new AssemblerDesign());
            SystemInterface si = hw.SystemInterface;
            si.SetSignal("ready_i", 1);
            // A packet's tail (indices 2, 3) before its start is dropped.
            foreach (int iWord in new int[] { 0xB, 0xC, 0x1, 0x6, 0xB, 0xE })
            {
                Assert.Equal(0, View(hw, "ready_o"));
                si.SetSignal("data_i", iWord);
                si.SystemControl.Go(1);
            }
            si.SetSignal("ready_i", 0);
            Assert.Equal(1, View(hw, "ready_o"));
            Assert.Equal(0xB9, View(hw, "data_o"));
            si.SystemControl.Go(1);
            Assert.Equal(0, View(hw, "ready_o"));
        }
    }
}

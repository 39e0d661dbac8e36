/*
 * A FIFO loopback test. Data from the external FIFO bus goes through an input buffer and a serial
 * assembler into a wide data buffer, then through a remap into a narrower buffer, and a serializer
 * sends it back on the FIFO bus toward the PC. Signal views expose the FIFO buses and the
 * assembler's states and address, and a script shows them for ten time steps. Two static methods
 * exercise the PC side directly through IOInterface memory posts and report results in message
 * boxes.
 */
using System;

namespace RapidHDL
{
    public class TestPCIO : RapidHardware
    {
        /// <summary>
        /// Assigned in GenerateStructure and read by ConfigureSignalViews, so structure must be
        /// generated before signal views are configured.
        /// </summary>
        private PipelineSerialAssembler oAssembler;

        public override bool ConfigureSettings()
        {
            this.Settings.UseStart = false;
            this.Settings.BuildHardware = true;
            this.Settings.ForceBuildHardware = false;
            this.Settings.RunFromXilinx = true;
            this.Settings.ClockFrequency = 10;
            this.Settings.UseSDRAM = true;
            this.Settings.BuildRemote = false;
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
        {
            // Setup the FIFO
            // ===================================
            TopLevelComponent.FIFOInterface.Enabled = true;

            // Make sure nothing goes to the external
            // test bus, as we just want to read it from the PC.
            // ==================================
            TopLevelComponent.TestBusWrite.Join(0);

            // The first numeric argument gives the bus width: 18 at the FIFO input, 64 after
            // assembly and 48 after the shrink.
            PipelineBuffer oBufferIn = new PipelineBuffer(TopLevelComponent, "in_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 18, 4);

            PipelineBuffer oPipeOut = new PipelineBuffer(TopLevelComponent, "out_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 16, 4);

            // Data FIFO
            PipelineBuffer oInternalDataBuffer = new PipelineBuffer(TopLevelComponent, "data_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 64, 4);

            // Shrink FIFO
            PipelineBuffer oShrinkBuffer = new PipelineBuffer(TopLevelComponent, "shrink_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 48, 4);

            // Sync Stage
            PipelineStage oSyncStage = new PipelineStage(TopLevelComponent, "pipe_sync", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 16);

            oBufferIn.InputBus.Join(TopLevelComponent.FIFOInterface.BusFromExternal);

            // Build the assembler
            //=======================================
            oAssembler = new PipelineSerialAssembler(TopLevelComponent, "assembler", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 18, 16, 2, 4);
            oAssembler.InputBus.Join(oBufferIn.OutputBus);
            oAssembler.OutputBus.Join(oInternalDataBuffer.InputBus);

            // Reduce width of data bus, from 64 to 48 bits - just because we can!
            PipelineReMap oShrinkMap = new PipelineReMap(oInternalDataBuffer.OutputBus, oShrinkBuffer.InputBus);
            // Two ranges of the 64-bit output are mapped into the 48-bit input. CompleteMap is
            // called here without the true argument that PipelineSorter passes.
            oShrinkMap.DefineMap(32, 23, 0, true);
            oShrinkMap.DefineMap(0, 5, 32, true);
            oShrinkMap.CompleteMap();
            // The ten top bits, 38 to 47, are tied to ten ones, a value of 1023, so that part of
            // the narrowed word is fixed.
            oShrinkBuffer.InputBus.Data[38, 47].Join(Conversion.StringBinaryToInt("1111111111"));

            // Sink extra bits to get rid of warning messages
            // =======================================
            Utility.SinkExtraBits(TopLevelComponent, oInternalDataBuffer.OutputBus.Data);


            // Loop back straigh from in FIFO to out FIFO
            // ======================================
            PipelineSerializer oSerializer = new PipelineSerializer(TopLevelComponent, "serializer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 48, 14);
            // The serializer reads the 48-bit shrink buffer output and drives the FIFO bus toward
            // the PC, closing the loop.
            oSerializer.InputBus.Join(oShrinkBuffer.OutputBus);
            oSerializer.OutputBus.Join(TopLevelComponent.FIFOInterface.BusFromInternal);
            // OffsetAddress is set after the buses are joined.
            oSerializer.OffsetAddress = true;
            return true;
        }


        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {
            // The views cover Data, DataReady and Stall of both FIFO buses, under the names
            // ShowFIFO uses.
            SystemInterface.AddSignalView("pipe_data_in", TopLevelComponent.FIFOInterface.BusFromExternal.Data);
            SystemInterface.AddSignalView("pipe_data_in_ready", TopLevelComponent.FIFOInterface.BusFromExternal.DataReady);
            SystemInterface.AddSignalView("pipe_data_out_stall", TopLevelComponent.FIFOInterface.BusFromInternal.Stall);
            SystemInterface.AddSignalView("pipe_data_out", TopLevelComponent.FIFOInterface.BusFromInternal.Data);
            SystemInterface.AddSignalView("pipe_data_out_ready", TopLevelComponent.FIFOInterface.BusFromInternal.DataReady);
            SystemInterface.AddSignalView("pipe_data_in_stall", TopLevelComponent.FIFOInterface.BusFromExternal.Stall);

            // Each state view reads a current-state signal of the assembler's state machine by
            // state name, so these names must exist in that machine.
            SystemInterface.AddSignalView("state_reset", oAssembler.oStateMachine.StateCurrent("state_reset"));
            SystemInterface.AddSignalView("state_0", oAssembler.oStateMachine.StateCurrent("state_0"));
            SystemInterface.AddSignalView("state_1", oAssembler.oStateMachine.StateCurrent("state_1"));
            SystemInterface.AddSignalView("state_2", oAssembler.oStateMachine.StateCurrent("state_2"));
            SystemInterface.AddSignalView("state_final", oAssembler.oStateMachine.StateCurrent("state_final"));
            SystemInterface.AddSignalView("address", oAssembler.nvAddress);

            return true;
        }

        /// <summary>
        /// Queues, at one time step, a header echo and views of the input and output FIFO data, the
        /// address and every assembler state.
        /// </summary>
        public void ShowFIFO(HardwareScript poScript, int piTime)
        {
            poScript.Echo(piTime, "======================================= Time" + piTime.ToString());
            poScript.SignalView(piTime, "pipe_data_in");
            poScript.SignalView(piTime, "pipe_data_in_ready");
            poScript.Echo(piTime, "--");
            poScript.SignalView(piTime, "pipe_data_out");
            poScript.SignalView(piTime, "pipe_data_out_ready");
            poScript.Echo(piTime, "...");
            poScript.SignalView(piTime, "address");
            poScript.SignalView(piTime, "state_reset");
            poScript.SignalView(piTime, "state_0");
            poScript.SignalView(piTime, "state_1");
            poScript.SignalView(piTime, "state_2");
            poScript.SignalView(piTime, "state_final");
        }


        public override bool GenerateHardwareScripts()
        {
            HardwareScript oHardwareScript = this.HardwareScripts.NewScript("test");
            // NoReset is set, and the script only shows the FIFO signals at times 0 through 9,
            // with no signals driven.
            oHardwareScript.NoReset = true;

            for (int i = 0; i < 10; i++) ShowFIFO(oHardwareScript, i);

            return true;
        }

        /// <summary>
        /// Requests memory words 16 and 17 in one block, posts it, and lists each address with the
        /// value returned for it.
        /// </summary>
        public static void PCTest()
        {
            MemoryBlock mb = new MemoryBlock();

            for (int i = 0; i < 2; i++) mb.RequestMemory(i + 16);
            IOInterface.PostMemory(ref mb);

            string s = "";
            for (int i = 0; i < 2; i++)
            {
                int j = i + 16;
                s = s + j.ToString() + " = " + mb.ReturnMemory(i + 16).ToString() + "\n";
            }
            System.Windows.Forms.MessageBox.Show(s);
        }

        /// <summary>
        /// Posts 39060 blocks of four words each and counts blocks that are not ready after the
        /// post, then reports rates against timer.Duration.
        /// </summary>
        public static void PCIOPerSec()
        {
            string s = "";

            int iErrorCount = 0;
            int iWordErrorCount = 0;
            Timer timer = new Timer();
            timer.Start();

            int iWidth = 4;

            MemoryBlock mb = new MemoryBlock();
            for (int i = 0; i < 39060; i++)
            {
                // The block is reset before every pass and requests words 0 to 3 again.
                mb.Reset();
                for (int j = 0; j < iWidth; j++)
                {
                    mb.RequestMemory(j);
                }
                IOInterface.PostMemory(ref mb);
                if (mb.IsReady == false)
                {
                    Console.WriteLine(i.ToString() + " ERROR " + mb.OpenRequests.ToString());
                    iErrorCount++;
                }
            }
            timer.Stop();

            // 39060 * 4 = 156240 word transfers; at 32 bits each that is 4999680 bits, divided by
            // the same duration.
            int IOs = 39060 * iWidth;
            int BitsSent = IOs * 32;

            double IOsPerSecond = (double)IOs / timer.Duration;
            double MbitsPerSecond = (double)BitsSent / timer.Duration;
            // The time for a million transfers is the reciprocal rate times 1000000.
            double SecondsMillionIOs = (1 / IOsPerSecond) * 1000000;

            // The error rate is per block, not per word: errors divided by 39060.
            double ErrorsPerTest = (double)iErrorCount / 39060;
            double WordErrorRate = (double)iWordErrorCount / (double)IOs;

            s = "IO Per Sec = " + IOsPerSecond.ToString() + "\n";
            s = s + "IO Bits Per Sec = " + MbitsPerSecond.ToString() + "\n";
            s = s + "Sec Per IO Million = " + SecondsMillionIOs.ToString() + "\n";
            s = s + "Error Rate = " + ErrorsPerTest.ToString() + "\n";
            s = s + "Errors = " + iErrorCount.ToString();
            System.Windows.Forms.MessageBox.Show(s);
        }
    }
}

/*
 * Builds an SDRAM test design on the top-level component, plus a PC-side routine that exercises
 * it. Inbound words from the external FIFO pass through a buffer, a serial assembler and a
 * one-stage isolation pipeline into the SDRAM interface. The SDRAM interface's outbound bus
 * returns through a second isolation stage, a buffer and a serializer to the FIFO.
 * ConfigureSignalViews registers the names that the script prints on each of thirty clocks. PCTest
 * runs write and read passes through IOInterface.PostMemory and reports the results by message
 * box.
 */
using System;
using System.Windows.Forms;

namespace RapidHDL
{
    public class TestPCSDRAM : RapidHardware
    {
        PipelineSerialAssembler oAssembler;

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
            // enable the external FIFO interface

            TopLevelComponent.SDRAMInterface.Enabled = true;
            // ExternalFIFOInterface reads Enabled in its own GenerateStructure; when it is false,
            // it builds a loopback stage from its inbound bus to its outbound bus. Setting it true
            // leaves both buses to the pipelines joined below.
            TopLevelComponent.FIFOInterface.Enabled = true;
            TopLevelComponent.TestBusWrite.Join(0);

            // build an inbound pipeline buffer, 18 bits wide
            PipelineBuffer inBuffer = new PipelineBuffer(TopLevelComponent, "in_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 18, 4);

            // build an outbound pipeline buffer, 4 stages deep
            PipelineBuffer outBuffer = new PipelineBuffer(TopLevelComponent, "out_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 16, 4);

            // build a data buffer for the sdram interface
            PipelineBuffer dataBuffer = new PipelineBuffer(TopLevelComponent, "data_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 64, 4);

            PipelineStage isolationBuffer = new PipelineStage(TopLevelComponent, "isolation_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 64);



            // map the inbound pipeline buffer to the external FIFO interface
            inBuffer.InputBus.Join(TopLevelComponent.FIFOInterface.BusFromExternal);

            // assemble the 18 bit inbound packets into a single request for the SDRAM interface
            oAssembler = new PipelineSerialAssembler(TopLevelComponent, "assembler", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 18, 16, 2, 4);
            // The assembler consumes the 18-bit words held in inBuffer, whose input is joined
            // directly to the FIFO interface's inbound bus.
            oAssembler.InputBus.Join(inBuffer.OutputBus);

            oAssembler.OutputBus.Join(isolationBuffer.InputBus);

            // The SDRAM interface is fed from the isolation stage's output, not the assembler's,
            // so one clocked pipeline stage sits between the two.
            isolationBuffer.OutputBus.Join(TopLevelComponent.SDRAMInterface.BusFromInternal);

            // Get the output off the sdram test interface, feed it into the fifo
            // external interface on the reverse side of the pipeline.

            PipelineStage oIsolationBufferB = new PipelineStage(TopLevelComponent, "isolation_buffer2", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 42);
            // On the return path, the SDRAM interface's outbound bus enters a 42-bit stage, then a
            // 42-bit, four-deep buffer, then the serializer.
            oIsolationBufferB.InputBus.Join(TopLevelComponent.SDRAMInterface.BusFromExternal);

            // Convert the output into a data buffer, the width of a single item
            PipelineBuffer oSDBuffer = new PipelineBuffer(TopLevelComponent, "sdram_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 42, 4);
            oSDBuffer.InputBus.Join(oIsolationBufferB.OutputBus);

            PipelineSerializer oSerializer = new PipelineSerializer(TopLevelComponent, "serializer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 42, 14);
            oSerializer.InputBus.Join(oSDBuffer.OutputBus);

            // The serializer drives the FIFO interface's BusFromInternal. That component joins the
            // bus data to the FIFO data lines, its data-ready to the FIFO write line, and takes
            // its stall from status bit 1.
            oSerializer.OutputBus.Join(TopLevelComponent.FIFOInterface.BusFromInternal);

            oSerializer.OffsetAddress = true;

            return true;
        }



        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {
            // Each name registered here must match, character for character, a string passed to
            // SignalView in ShowFIFO. The pipe_data_in views watch the bus arriving from the PC,
            // and the pipe_data_out views watch the bus leaving for it.
            this.SystemInterface.AddSignalView("pipe_data_in", TopLevelComponent.FIFOInterface.BusFromExternal.Data);
            this.SystemInterface.AddSignalView("pipe_data_in_ready", TopLevelComponent.FIFOInterface.BusFromExternal.DataReady);
            this.SystemInterface.AddSignalView("pipe_data_out_stall", TopLevelComponent.FIFOInterface.BusFromInternal.Stall);
            this.SystemInterface.AddSignalView("pipe_data_out", TopLevelComponent.FIFOInterface.BusFromInternal.Data);
            this.SystemInterface.AddSignalView("pipe_data_out_ready", TopLevelComponent.FIFOInterface.BusFromInternal.DataReady);
            this.SystemInterface.AddSignalView("pipe_data_in_stall", TopLevelComponent.FIFOInterface.BusFromExternal.Stall);

            this.SystemInterface.AddSignalView("sdram_out", TopLevelComponent.SDRAMInterface.BusFromExternal.Data);
            this.SystemInterface.AddSignalView("sdram_ready", TopLevelComponent.SDRAMInterface.BusFromExternal.DataReady);
            this.SystemInterface.AddSignalView("sdram_stall", TopLevelComponent.SDRAMInterface.BusFromExternal.Stall);

            return true;
        }



        /// <summary>
        /// Adds one block of commands at clock piTime: a header echo, the inbound FIFO bus, the
        /// outbound FIFO bus and the SDRAM outbound bus, then .TEST_BUS_READ_I forced to binary.
        /// </summary>
        public void ShowFIFO(HardwareScript poScript, int piTime)
        {

            poScript.Echo(piTime, "======================================= Time" + piTime);
            poScript.SignalView(piTime, "pipe_data_in");
            poScript.SignalView(piTime, "pipe_data_in_ready");

            poScript.Echo(piTime, "--");

            poScript.SignalView(piTime, "pipe_data_out");
            poScript.SignalView(piTime, "pipe_data_out_ready");

            poScript.Echo(piTime, "...");

            poScript.SignalView(piTime, "sdram_out");
            poScript.SignalView(piTime, "sdram_ready");
            poScript.SignalView(piTime, "sdram_stall");

            poScript.SignalView(piTime, ".TEST_BUS_READ_I", SignalFormat.Binary);

        }


        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript = this.HardwareScripts.NewScript("test");
            oScript.NoReset = true;

            // dump a bunch of clocks, so we can see what's happening inside the assembler/sdram
            for (int count = 0; count < 30; count++) ShowFIFO(oScript, count);
            return true;
        }


        /// <summary>
        /// Runs up to four passes on one reused MemoryBlock. Each pass runs only if PostMemory left
        /// the block ready after the previous pass; a failure shows the block's debug text and ends
        /// the test. Pass one writes values 16 to 19 at addresses 16 to 19, and pass two requests
        /// them back. Pass three writes values 0 to 3 at addresses 2097151 to 2097154, and pass
        /// four reads a mixed set of addresses.
        /// </summary>
        public static void PCTest()
        {

            /*************** Block 0 access test **************/

            MemoryBlock block0 = new MemoryBlock();
            // Build a block of writes
            for (int count = 0; count < 4; count++) block0.WriteMemory(count + 16, (uint)(count + 16));

            // Write the block 
            IOInterface.PostMemory(ref block0);
            
            if (!block0.IsReady)
            {
                MessageBox.Show("Failed Writing \n" + block0.DebugDisplay());
            }
            else
            {
                // Read the locations back
                block0.Reset();
                for (int count = 0; count < 4; count++) block0.RequestMemory(count + 16);

                // Read the block
                IOInterface.PostMemory(ref block0);
                
                if (!block0.IsReady)
                {
                    MessageBox.Show("Failed Reading \n" + block0.DebugDisplay());
                }
                else
                {

                    /************** Block 0 & 1 access test *****************/

                    // Write some numbers into block 1 then read them from 0 and 1
                    block0.Reset();

                    // block 1 starts at 2097152
                    for (int count = 0; count < 4; count++) block0.WriteMemory(count + 2097151, (uint)(count));

                    // Write the block 
                    IOInterface.PostMemory(ref block0);

                    if (!block0.IsReady)
                    {
                        MessageBox.Show("Failed Writing Second Block \n" + block0.DebugDisplay());
                    }
                    else
                    {
                        // Read the the blocks
                        block0.Reset();
                        // Of these addresses, 16 received 16 in pass one, and 2097151 and 2097153
                        // received 0 and 2 in pass three; this routine never writes 0 or 2.
                        block0.RequestMemory(16);
                        block0.RequestMemory(0);
                        block0.RequestMemory(2);
                        block0.RequestMemory(2097151);
                        block0.RequestMemory(2097153);

                        // Read the block
                        IOInterface.PostMemory(ref block0);

                        if (!block0.IsReady)
                        {
                            MessageBox.Show("Failed Reading Second Block \n" + block0.DebugDisplay());
                        }
                        else
                            MessageBox.Show(block0.DebugDisplay());
                    }
                }
            }
        }

    }
}

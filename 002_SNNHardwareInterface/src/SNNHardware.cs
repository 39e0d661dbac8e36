/*
 * Describes the FPGA design that hosts the spiking network: build settings, the packet pipeline
 * between the PC FIFO, SDRAM and the SNN module, signal-view scripts, and debug hooks.
 * GenerateStructure creates oSNN, so ConfigureSignalViews, GenerateHardwareScripts,
 * GetMicroTraceData, LoadRAM and the SNN property all depend on it having run. PC traffic enters
 * as FIFO words, is assembled into 64-bit packets and split on the source bit. PC-sourced packets
 * go to SDRAM and FPGA-sourced packets go to the SNN. SDRAM replies are split the same way, and
 * replies for the PC are merged with SNN output and serialized back into the FIFO.
 */
using System;
using RapidHDL;
using System.Windows.Forms;

namespace SNNHardwareInterface
{
    /// <summary>
    /// Packet widths: a PC or SNN request is 64 bits (data 0-31, header 32-63); a reply is
    /// DATALEN + 2 = 42 bits, its source bit at DATALEN.
    /// </summary>
    public enum PacketField { DATALEN = 40, TOTALLEN = 64 }

    /// <summary>
    /// Source bit (request bit 62 = header bit 30, reply bit 40): MemoryBlock sets it, PostFPGA and
    /// the SNN's MEM_OUT clear it.
    /// </summary>
    public enum InputSource { FPGA = 0, PC = 1 }

    public class SNNHardware : RapidHardware
    {
        #region Member Objects
        PipelineSerialAssembler oAssembler;
        private SNNMaster oSNN;
        #endregion 


        /// <summary>
        /// Sets the target device, Verilog output, SDRAM geometry and build options. The SDRAM
        /// widths used are 32 data bits, 24 address bits, 4 bank bits and 2 mask bits. It always
        /// returns true.
        /// </summary>
        public override bool ConfigureSettings()
        {                                   
            Settings.XilinxChip                 = "xc4vlx25-sf363-12";
            Settings.OptimizeSpeed              = true;
            Settings.TopComponentName           = "CFBase";            
            Settings.OutputFormat               = StructureTransformType.Verilog;

            Settings.SDRAMDataBits              = 32;
            Settings.SDRAMAddressBits           = 24;
            Settings.SDRAMBankBits              = 4;
            Settings.SDRAMMaskBits              = 2;

            Settings.BuildServerPath            = "buildserver.example:8080";
            Settings.SkipVerilogGeneration      = false;
            Settings.UseStart                   = false;
            Settings.BuildHardware              = true;
            Settings.ForceBuildHardware         = true;
            Settings.RunFromXilinx              = true;
            Settings.ClockFrequency             = 1;

            Settings.UseSDRAM                   = true;
            Settings.BuildRemote                = false;
            Settings.DisableCheckWellFormed = true;

            Settings.BuildServerPath            = "buildserver.example:80";
            Settings.BuildServerPath            = "buildhost.example:8080";

            // The FIFO is the PC link that GenerateStructure wires at both ends of the pipeline.
            Settings.UseFIFO                    = true; 

            Settings.UseTestBus                 = true;
 
            return true;
        }



        /// <summary>
        /// Wiring order matters only through the Join calls: each stage's InputBus is joined to the
        /// previous stage's OutputBus. The SNN buses are joined last because their far ends are
        /// buffers created earlier.
        /// </summary>
        public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
        {
            TopLevelComponent.SDRAMInterface.Enabled = true;            
            TopLevelComponent.FIFOInterface.Enabled = true;
            // Ties the test bus write input to constant 0.
            TopLevelComponent.TestBusWrite.Join(0);
            
            //Read in FIFO Buffer            
            PipelineBuffer oInPacketBuffer = new PipelineBuffer(TopLevelComponent, "in_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 18, 4);
            // The 18-bit width matches the FIFO words coming from the PC.
            oInPacketBuffer.InputBus.Join(TopLevelComponent.FIFOInterface.BusFromExternal);

            //Assemble the packets
            oAssembler = new PipelineSerialAssembler(TopLevelComponent, "assembler", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 
                18, 16, 2, 4);
            // Collects the 18-bit FIFO words into full packets for the sorter, which expects
            // TOTALLEN, or 64, bits.
            oAssembler.InputBus.Join(oInPacketBuffer.OutputBus);

            //Sort the packets into correct routing channels
            PipelineSorter oSorter = new PipelineSorter(TopLevelComponent, "pc_sort", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 
                (int)PacketField.TOTALLEN, 62, 1);
            // The sorter looks at 1 bit at position 62, the source bit. A packet with that bit set
            // to 1 (PC) goes to PC_O, and one with 0 (FPGA) goes to FPGA_O.
            oSorter.InputBus.Join(oAssembler.OutputBus);


            //Set up buffers and merger to route inputs from FPGA and commands from PC.
            PipelineBuffer oPCBuffer = new PipelineBuffer(TopLevelComponent, "pc_mem_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 
                (int)PacketField.TOTALLEN, 4);
            // PC-sourced requests, such as MemoryBlock reads and writes, are headed for SDRAM.
            oPCBuffer.InputBus.Join(oSorter.DefineOutput("PC_O", (int)InputSource.PC));

            PipelineBuffer oFPGABuffer = new PipelineBuffer(TopLevelComponent, "pc_fpga_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 
                (int)PacketField.TOTALLEN, 1);
            // FPGA-sourced requests, such as PostFPGA commands, go to the SNN event input EQI.
            oFPGABuffer.InputBus.Join(oSorter.DefineOutput("FPGA_O", (int)InputSource.FPGA));

            //-- These buffers are needed to synchronize PC streaming to DDR sdram input rates only           
            PipelineBuffer oEQBuffer = new PipelineBuffer(TopLevelComponent, "fpga_mem_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 
                (int)PacketField.TOTALLEN, 4);

            PipelineMergerPriority oSDRAMMerger = new PipelineMergerPriority(TopLevelComponent, "sdram_merger", 
                (int)PacketField.TOTALLEN, TopLevelComponent.MainClock, TopLevelComponent.MainReset, 2);
            // Input 0 carries PC memory requests and input 1 carries the SNN memory requests from
            // MEMQO via oEQBuffer; together they make up all SDRAM traffic.
            oSDRAMMerger.InputBuses[0].Join(oPCBuffer.OutputBus);
            oSDRAMMerger.InputBuses[1].Join(oEQBuffer.OutputBus);

            // A register stage between the merger and the SDRAM interface, carrying 64-bit request
            // packets.
            PipelineStage oSDRAMInputStage = new PipelineStage(TopLevelComponent, "mem_buffer_in", TopLevelComponent.MainClock, TopLevelComponent.MainReset, (int)PacketField.TOTALLEN);
            oSDRAMInputStage.InputBus.Join(oSDRAMMerger.OutputBus);
            oSDRAMInputStage.OutputBus.Join(TopLevelComponent.SDRAMInterface.BusFromInternal);


            // SDRAM replies are DATALEN + 2 = 42 bits wide, narrower than the 64-bit requests.
            PipelineStage oSDRAMBufferStage = new PipelineStage(TopLevelComponent, "mem_buffer_out", TopLevelComponent.MainClock, TopLevelComponent.MainReset, (int)PacketField.DATALEN + 2);
            oSDRAMBufferStage.InputBus.Join(TopLevelComponent.SDRAMInterface.BusFromExternal);
            
            // Splits replies on bit 40, their source bit, so each reply returns to whichever side
            // issued the request: the PC or the SNN's MEMQI.
            PipelineSorter oSDRAMSorter = new PipelineSorter(TopLevelComponent, "mem_sorter", TopLevelComponent.MainClock, TopLevelComponent.MainReset, (int)PacketField.DATALEN + 2, (int)PacketField.DATALEN, 1);
            oSDRAMSorter.InputBus.Join(oSDRAMBufferStage.OutputBus);

            PipelineBuffer oInputMemBuffer = new PipelineBuffer(TopLevelComponent, "mem_pc_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, (int)PacketField.DATALEN + 2, 4);
            oInputMemBuffer.InputBus.Join(oSDRAMSorter.DefineOutput("PC_O", (int)InputSource.PC));

            PipelineBuffer oInputSTBuffer = new PipelineBuffer(TopLevelComponent, "mem_fpga_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, (int)PacketField.DATALEN + 2, 4);
            oInputSTBuffer.InputBus.Join(oSDRAMSorter.DefineOutput("FPGA_O", (int)InputSource.FPGA));
     
            //Take Interfaces and peripherals and enable ports
            PipelineMergerPriority oPCMerger = new PipelineMergerPriority(TopLevelComponent, "pc_merger", 
                (int)PacketField.DATALEN + 2, TopLevelComponent.MainClock, TopLevelComponent.MainReset, 2);
            // Input 0 carries SDRAM replies for the PC; input 1 carries SNN event output EQO,
            // buffered in fpga_pc.
            oPCMerger.InputBuses[0].Join(oInputMemBuffer.OutputBus);
            
            PipelineBuffer oFPGAMergerBuffer = new PipelineBuffer(TopLevelComponent, "fpga_pc", TopLevelComponent.MainClock, TopLevelComponent.MainReset, (int)PacketField.DATALEN + 2, 8);
            oPCMerger.InputBuses[1].Join(oFPGAMergerBuffer.OutputBus);        
            
            PipelineBuffer oSDRAMBuffer = new PipelineBuffer(TopLevelComponent, "sdram_buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, (int)PacketField.DATALEN + 2, 4);
            oSDRAMBuffer.InputBus.Join(oPCMerger.OutputBus);
            
            // Splits each 42-bit reply into FIFO words for the PC, reversing the assembler on the
            // input side.
            PipelineSerializer oSDRAMSerializer = new PipelineSerializer(TopLevelComponent, "serializer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, (int)PacketField.DATALEN + 2, 14);
            oSDRAMSerializer.InputBus.Join(oSDRAMBuffer.OutputBus);
            oSDRAMSerializer.OutputBus.Join(TopLevelComponent.FIFOInterface.BusFromInternal);
            oSDRAMSerializer.OffsetAddress = true;

            //Add Spiking Neural Network as a module
            oSNN = new SNNMaster(TopLevelComponent, "SNN", TopLevelComponent.MainClock, TopLevelComponent.MainReset);

            //Connect modules to IO
            oSNN.InputBuses["EQI"].Join(oFPGABuffer.OutputBus);
            oSNN.InputBuses["MEMQI"].Join(oInputSTBuffer.OutputBus);
            oSNN.OutputBuses["EQO"].Join(oFPGAMergerBuffer.InputBus);
            oSNN.OutputBuses["MEMQO"].Join(oEQBuffer.InputBus);

            return true;
        }


        /// <summary>
        /// Needs oSNN, so it must run after GenerateStructure.
        /// </summary>
        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {
            oSNN.AddSignalViews();
            return true;
        }


        /// <summary>
        /// Empty hook called once per time step by GenerateHardwareScripts.
        /// </summary>
        public void SigalViews(HardwareScript poScript, int piTime)
        {
        }

        /// <summary>
        /// Builds one script named "test" without a reset. For time steps 0 to 29, it calls the
        /// local hook and then the SNN's SignalDisplay for each step.
        /// </summary>
        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript;

            oScript = HardwareScripts.NewScript("test");
            oScript.NoReset = true;

            for (int lTime = 0; lTime < 30; lTime++)
            {                
               this.SigalViews(oScript, lTime);
               oSNN.SignalDisplay(oScript, lTime);             
            }
            return true;
        }



        /// <summary>
        /// Round-trip check of SDRAM through the PC path. It writes values 8-11 to addresses 16-19
        /// and reads them back. It then writes 0-3 to addresses 10000-10003 and reads back a mix
        /// from both regions. Each step stops with a message box if the block is not ready.
        /// </summary>
        public static void PCTest()
        {

            MemoryBlock poMemoryBlock;

            poMemoryBlock = new MemoryBlock();

            for (int lIndex = 0; lIndex < 4; lIndex++)
                poMemoryBlock.WriteMemory(lIndex + 16, (uint)(lIndex + 8));


            // Passed by ref, so the call may hand back a different MemoryBlock instance, which the
            // next steps then use.
            IOInterface.PostMemory(ref poMemoryBlock);

            if (!poMemoryBlock.IsReady)
            {
                MessageBox.Show("Failed Writing \n" + poMemoryBlock.DebugDisplay());
                return;
            }

            // Clears the finished block so it can be reused for the next request set.
            poMemoryBlock.Reset();
            for (int lIndex = 0; lIndex < 4; lIndex++)
                poMemoryBlock.RequestMemory(lIndex + 16);
            
            
            IOInterface.PostMemory(ref poMemoryBlock);

            if (!poMemoryBlock.IsReady)
            {
                MessageBox.Show("Failed Reading \n" + poMemoryBlock.DebugDisplay());
                return;
            }


            poMemoryBlock.Reset();
            for (int lIndex = 0; lIndex < 4; lIndex++)
                poMemoryBlock.WriteMemory(lIndex + 10000, (uint)lIndex);



            IOInterface.PostMemory(ref poMemoryBlock);

            if (!poMemoryBlock.IsReady)
            {
                MessageBox.Show("Failed Writing Second Block \n" + poMemoryBlock.DebugDisplay());
                return;
            }

            // Mixes both regions in one block. If memory kept the writes, addresses 16, 10001, 18
            // and 10003 should show 8, 1, 10 and 3.
            poMemoryBlock.Reset();
            poMemoryBlock.RequestMemory(16);
            poMemoryBlock.RequestMemory(10001);
            poMemoryBlock.RequestMemory(18);
            poMemoryBlock.RequestMemory(10003);

            IOInterface.PostMemory(ref poMemoryBlock);

            if (!poMemoryBlock.IsReady)
            {
                MessageBox.Show("Failed Reading Second Block \n" + poMemoryBlock.DebugDisplay());
                return;
            }

            MessageBox.Show(poMemoryBlock.DebugDisplay());

        }


        /// <summary>
        /// Null until GenerateStructure has run.
        /// </summary>
        public SNNMaster SNN 
        {
            get { return oSNN; }
        }



        /// <summary>
        /// Bundles the SNN program text, its address-to-line map, breakpoints and opcodes for a
        /// micro-trace view.
        /// </summary>
        public override MicroTraceData GetMicroTraceData()
        {
            return new MicroTraceData(oSNN.GetProgramText(),
                                        oSNN.GetProgramAddressToLine(),
                                        oSNN.GetBreakpoints(),
                                        oSNN.GetOpCodes());
        }

        /// <summary>
        /// Delegates loading of the RAM program to the SNN module.
        /// </summary>
        public override void LoadRAM()
        {            
            oSNN.LoadRAMProgram();
        }


        /// <summary>
        /// Returns a new dashboard on each call; its InitializeInterface still has to run before
        /// the dashboard's buttons are used.
        /// </summary>
        public override UCTestInterface GetTestInterface()
        {
            return new CTLSNNDashboard();
        }
    }

}

/*
 * Sets the build options and assembles the top-level design. Words from the host arrive over the
 * FIFO interface, pass through an input buffer and a serial assembler, and reach the fabric's
 * 64-bit EQI input through pcToFpgaBuffer. Output from the fabric's 42-bit EQO goes back through
 * two buffers and a serializer into the FIFO. oFabric is created only in GenerateStructure, so the
 * signal views, scripts, trace data and RAM loading all depend on that method having run first.
 */
using RapidHDL;
using RapidHDL.Fabric;
using _MicroFabric;

namespace MicroFabric
{
    public class ToplevelHardware : RapidHardware
    {
        /// <summary>
        /// This is null until GenerateStructure runs, and every later override dereferences it.
        /// </summary>
        QuickFabric oFabric;

        /// <summary>
        /// This fills the shared Settings for a remote build with the FIFO in use and EDIF as the
        /// output format. It always returns true.
        /// </summary>
        public override bool ConfigureSettings()
        {
            Settings.XilinxToolsPath = @"D:\Xilinx\11.1\ISE\bin\nt64\";
            Settings.XilinxChip = "xc4vlx25-sf363-12";
            Settings.OptimizeSpeed = true;
            Settings.TopComponentName = "CFBase";
            Settings.OutputFormat = StructureTransformType.EDIF;
            Settings.SDRAMDataBits = 32;
            Settings.SDRAMAddressBits = 24;
            Settings.SDRAMBankBits = 4;
            Settings.SDRAMMaskBits = 2;
            Settings.SkipVerilogGeneration = false;
            Settings.UseStart = false;
            Settings.BuildHardware = true;
            Settings.ForceBuildHardware = true;
            Settings.RunFromXilinx = true;
            Settings.ClockFrequency = 1;
            Settings.UseSDRAM = true;
            Settings.BuildRemote = true;
            Settings.DisableCheckWellFormed = true;
            Settings.UseFIFO = true;
            Settings.BuildServerPath = "build-host.example:8080";
            
            Settings.RemoteFPGAServer = "PC:3030";
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
        {
            // Only the FIFO interface is enabled, and each data path below starts or ends at it.
            TopLevelComponent.SDRAMInterface.Enabled = false;
            TopLevelComponent.FIFOInterface.Enabled = true;
            
            PipelineBuffer inputBuffer = new PipelineBuffer(TopLevelComponent,
                "in_buffer",
                TopLevelComponent.MainClock, TopLevelComponent.MainReset,
                18, 4);

            inputBuffer.InputBus.Join(TopLevelComponent.FIFOInterface.BusFromExternal);

            PipelineSerialAssembler serialAssembler =
                new PipelineSerialAssembler(TopLevelComponent,
                                            "assembler",
                                            TopLevelComponent.MainClock,
                                            TopLevelComponent.MainReset,
                                            18, 16, 2, 4);

            serialAssembler.InputBus.Join(inputBuffer.OutputBus);
                                

            // The first size argument matches the bus each buffer carries: 64 for words going into
            // EQI and 42 for words coming out of EQO.
            PipelineBuffer pcToFpgaBuffer = new PipelineBuffer(TopLevelComponent,
                "pc_fpga_buffer",
                TopLevelComponent.MainClock, TopLevelComponent.MainReset,
                64, 1);

            pcToFpgaBuffer.InputBus.Join(serialAssembler.OutputBus);

            PipelineBuffer fpgaToPcBuffer = new PipelineBuffer(TopLevelComponent,
                "fpga_pc",
                TopLevelComponent.MainClock, TopLevelComponent.MainReset,
                42, 2);

            // This buffer connects only fpgaToPcBuffer to the serializer, which gives the return
            // path a second 42-wide stage.
            PipelineBuffer fpgaToSdramBuffer = new PipelineBuffer(TopLevelComponent,
                "sdram_buffer",
                TopLevelComponent.MainClock, TopLevelComponent.MainReset,
                42, 4);

            fpgaToSdramBuffer.InputBus.Join(fpgaToPcBuffer.OutputBus);

            PipelineSerializer outputSerializer =
                new PipelineSerializer(TopLevelComponent,
                                           "serializer",
                                           TopLevelComponent.MainClock,
                                           TopLevelComponent.MainReset,
                                           42, 14);

            outputSerializer.InputBus.Join(fpgaToSdramBuffer.OutputBus);
            // The serializer's output is the FIFO's internal-to-external bus, which closes the
            // loop back to the host.
            outputSerializer.OutputBus.Join(TopLevelComponent.FIFOInterface.BusFromInternal);

            outputSerializer.OffsetAddress = true;

            // The bus names EQI and EQO used below are created in QuickFabric.DefineFabric.
            oFabric = new QuickFabric(TopLevelComponent, "quick_fabric",
                            TopLevelComponent.MainClock, TopLevelComponent.MainReset);

            oFabric.InputBuses["EQI"].Join(pcToFpgaBuffer.OutputBus);
            oFabric.OutputBuses["EQO"].Join(fpgaToPcBuffer.InputBus);

            return true;
        }

        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {
            oFabric.AddSignalViews();
            return true;
        }

        public void SigalViews(HardwareScript poScript, int piTime)
        {
        }

        public override bool GenerateHardwareScripts()
        {
            // This builds a script named test that runs without reset. For clock times 0 through
            // 29, the fabric's SignalDisplay is called with that time.
            HardwareScript script = HardwareScripts.NewScript("test");
            script.NoReset = true;
            for (int count = 0; count < 30; count++)
            {
                SigalViews(script, count);
                oFabric.SignalDisplay(script, count);
            }
            return true;
        }

        /// <summary>
        /// This gathers the program text, the address-to-line map, the breakpoints and the op-code
        /// names from the fabric into one trace object.
        /// </summary>
        public override MicroTraceData GetMicroTraceData()
        {
            return new MicroTraceData(oFabric.GetProgramText(),
                oFabric.GetProgramAddressToLine(),
                oFabric.GetBreakpoints(), oFabric.GetOpCodes());
        }

        /// <summary>
        /// RAM loading passes through QuickFabric to the program store.
        /// </summary>
        public override void LoadRAM()
        {
            oFabric.LoadRAMProgram();
        }
    }
}

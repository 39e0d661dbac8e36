/*
 * Test design that feeds one input pipeline stage into a PipelineSorter, whose outputs 0, 1 and 2
 * drive three more pipeline stages. The inputs and the output stalls are exposed as signal
 * sources, and sorter internals as named signal views. A hardware script drives four data words
 * and prints the views at each step. The names set in GenerateStructure and ConfigureSignalViews
 * must match the names the script uses.
 */
namespace RapidHDL
{
    /// <summary>
    /// A very simple test program...
    /// </summary>
    public class TestPipelineSorter : RapidHardware
    {
        /// <summary>
        /// The Pipeline Sorter... at the heart of this design.
        /// </summary>
        PipelineSorter oSorter;
        
        /// <summary>
        /// FIFOs...
        /// </summary>
        PipelineStage oPipeIn;
        PipelineStage oPipe0;
        PipelineStage oPipe1;
        PipelineStage oPipe2;

        /// <summary>
        /// Hardware build is on but not forced, and SDRAM is enabled.
        /// </summary>
        public override bool ConfigureSettings()
        {
            Settings.UseStart = false;
            Settings.BuildHardware = true;
            Settings.ForceBuildHardware = false;
            Settings.RunFromXilinx = true;
            Settings.ClockFrequency = 10;
            Settings.UseSDRAM = true;
            Settings.BuildRemote = false;

            return true;
        }

        /// <summary>
        /// This is the main structure generator for this system.
        /// </summary>
        /// <param name="TopLevelComponent"></param>
        /// <returns></returns>
        public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
        {
            // All four stages share the main clock and reset and take 5 as their last argument.
            oPipeIn = new PipelineStage(TopLevelComponent, "pipeIn", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 5);
            oPipe0 = new PipelineStage(TopLevelComponent, "pipe0", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 5);
            oPipe1 = new PipelineStage(TopLevelComponent, "pipe1", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 5);
            oPipe2 = new PipelineStage(TopLevelComponent, "pipe2", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 5);
            oSorter = new PipelineSorter(TopLevelComponent, "sorter", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 5, 3, 2);

            // Hook up the sorter.
            oSorter.InputBus.Join(oPipeIn.OutputBus);
            // DefineOutput creates a named sorter output for an index, and each output stage's
            // input bus joins it. The names out0 to out2 reappear in the view paths below.
            oPipe0.InputBus.Join(oSorter.DefineOutput("out0", 0));
            oPipe1.InputBus.Join(oSorter.DefineOutput("out1", 1));
            oPipe2.InputBus.Join(oSorter.DefineOutput("out2", 2));


            // Each output stage's stall line becomes a script-driven source, so the test can hold
            // back any single output.
            SystemInterface.AddSignalSource("stall0", oPipe0.OutputBus.Stall, 1);
            SystemInterface.AddSignalSource("stall1", oPipe1.OutputBus.Stall, 1);
            SystemInterface.AddSignalSource("stall2", oPipe2.OutputBus.Stall, 1);

            // Add Signal Source.
            SystemInterface.AddSignalSource("data_i", oPipeIn.InputBus.Data, 0);
            // data_i values are formatted as unsigned numbers.
            SystemInterface.GetSignalSource("data_i").SignalFormat = SignalFormat.Unsigned;
            SystemInterface.AddSignalSource("data_ready_i", oPipeIn.InputBus.DataReady, 0);

            
            TopLevelComponent.TestBusWrite.Join(0);
            
            return true;
        }

        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {
            // Each view maps a script name to a path inside the sorter, written
            // component.subcomponent.node. These are the names ShowOutputs reads.
            SystemInterface.AddSignalView("data_ready0_i", "sorter.select_0");
            SystemInterface.AddSignalView("data_ready1_i", "sorter.select_1");
            SystemInterface.AddSignalView("data_ready2_i", "sorter.select_2");

            SystemInterface.AddSignalView("data0_o", "sorter.out0.DATA_O");
            SystemInterface.AddSignalView("data_ready0_o", "sorter.out0.DATA_READY_O");

            SystemInterface.AddSignalView("data1_o", "sorter.out1.DATA_O");
            SystemInterface.AddSignalView("data_ready1_o", "sorter.out1.DATA_READY_O");

            SystemInterface.AddSignalView("data2_o", "sorter.out2.DATA_O");
            SystemInterface.AddSignalView("data_ready2_o", "sorter.out2.DATA_READY_O");

            SystemInterface.AddSignalView("address", "sorter.address");
            
            return true;
        }

        /// <summary>
        /// Prints every registered view at piTime, then a separator line so each step's group
        /// stands apart.
        /// </summary>
        private void ShowOutputs(HardwareScript poScript, int piTime)
        {
            poScript.SignalView(piTime, "address");
            poScript.SignalView(piTime, "data_ready0_i");
            poScript.SignalView(piTime, "data_ready1_i");
            poScript.SignalView(piTime, "data_ready2_i");
            poScript.SignalView(piTime, "data0_o");
            poScript.SignalView(piTime, "data_ready0_o");
            poScript.SignalView(piTime, "data1_o");
            poScript.SignalView(piTime, "data_ready1_o");
            poScript.SignalView(piTime, "data2_o");
            poScript.SignalView(piTime, "data_ready2_o");
            poScript.Echo(piTime, "----");
        }

        /// <summary>
        /// Drives all five sources at piTime, so every step states each input, then pauses at
        /// piTime+1.
        /// </summary>
        private void SetInputs(HardwareScript poScript, int piTime, int piData, int piDataReady, int piStall0, int piStall1, int piStall2)
        {
            poScript.SignalOut(piTime, "data_i", piData.ToString());
            poScript.SignalOut(piTime, "data_ready_i", piDataReady.ToString());
            poScript.SignalOut(piTime, "stall0", piStall0.ToString());
            poScript.SignalOut(piTime, "stall1", piStall1.ToString());
            poScript.SignalOut(piTime, "stall2", piStall2.ToString());
            poScript.Pause(piTime+1);
        }

        /// <summary>
        /// The script starts with reset enabled and sets every input to 0 at time 0. At times 1 to
        /// 4 it presents data words 5, 5, 23 and 30 with data ready high and no stalls. At times 5
        /// to 7 it only prints the views.
        /// </summary>
        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript = this.HardwareScripts.NewScript("test");

            oScript.NoReset = false;

            SetInputs(oScript, 0, 0, 0, 0, 0, 0);
            ShowOutputs(oScript, 0);
            SetInputs(oScript, 1, 5, 1, 0, 0, 0);
            ShowOutputs(oScript, 1);
            SetInputs(oScript, 2, 5, 1, 0, 0, 0);
            ShowOutputs(oScript, 2);
            SetInputs(oScript, 3, 23, 1, 0, 0, 0);
            ShowOutputs(oScript, 3);
            SetInputs(oScript, 4, 30, 1, 0, 0, 0);
            ShowOutputs(oScript, 4);
            ShowOutputs(oScript, 5);
            ShowOutputs(oScript, 6);
            ShowOutputs(oScript, 7);

            return true;
        }
    }
}

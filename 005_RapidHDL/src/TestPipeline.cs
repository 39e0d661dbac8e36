/*
 * Tests three chained 5-bit pipeline stages. The first stage's data and ready and the last stage's
 * stall are signal sources. Each stage's output data, the first stage's stall and the last stage's
 * ready are viewed, and a script drives a timed pattern of data, ready and stall while showing the
 * outputs.
 */
namespace RapidHDL
{
    public class TestPipeline : RapidHardware
    {
        /// <summary>
        /// Created in GenerateStructure and read by ConfigureSignalViews, so that order is
        /// required.
        /// </summary>
        private PipelineStage oPipe1;
        private PipelineStage oPipe2;
        private PipelineStage oPipe3;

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
            oPipe1 = new PipelineStage(TopLevelComponent, "pipe1", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 5);
            oPipe2 = new PipelineStage(TopLevelComponent, "pipe2", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 5);
            oPipe3 = new PipelineStage(TopLevelComponent, "pipe3", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 5);
            oPipe1.OutputBus.Join(oPipe2.InputBus);
            oPipe2.OutputBus.Join(oPipe3.InputBus);


            SystemInterface.AddSignalSource("stall_i", oPipe3.OutputBus.Stall, 0);

            SystemInterface.AddSignalSource("data_i", oPipe1.InputBus.Data, 0);
            SystemInterface.AddSignalSource("data_ready_i", oPipe1.InputBus.DataReady, 0);

            // Only a constant zero goes to the test bus; outputs are observed through signal
            // views.
            TopLevelComponent.TestBusWrite.Join(0);

            return true;
        }

        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {
            SystemInterface.AddSignalView("pipe1_o", oPipe1.OutputBus.Data);
            SystemInterface.FormatSignalView("pipe1_o", SignalFormat.Unsigned);

            SystemInterface.AddSignalView("pipe2_o", oPipe2.OutputBus.Data);
            SystemInterface.FormatSignalView("pipe2_o", SignalFormat.Unsigned);

            SystemInterface.AddSignalView("pipe3_o", oPipe3.OutputBus.Data);
            SystemInterface.FormatSignalView("pipe3_o", SignalFormat.Unsigned);

            // Stall is viewed at the first stage, so a stall set at the last stage shows whether
            // it has reached the input end.
            SystemInterface.AddSignalView("stall_o", oPipe1.OutputBus.Stall);
            SystemInterface.AddSignalView("data_ready_o", oPipe3.OutputBus.DataReady);

            return true;
        }


        /// <summary>
        /// Queues views of every stage's data, the first stage's stall and the last stage's ready
        /// at one time, then a separator echo.
        /// </summary>
        private void ShowOutputs(HardwareScript poScript, int piTime)
        {
            poScript.SignalView(piTime, "pipe1_o");
            poScript.SignalView(piTime, "pipe2_o");
            poScript.SignalView(piTime, "pipe3_o");
            poScript.SignalView(piTime, "stall_o");
            poScript.SignalView(piTime, "data_ready_o");
            poScript.Echo(piTime, "----");
        }


        /// <summary>
        /// Stall and ready go out in default format as "0" or "1", while data is sent as an
        /// unsigned number.
        /// </summary>
        private void SetInputs(HardwareScript poScript, int piTime, int piStall,
            int piData, int piDataReady)
        {
            poScript.SignalOut(piTime, "stall_i", piStall.ToString());
            poScript.SignalOut(piTime, "data_ready_i", piDataReady.ToString());
            poScript.SignalOut(piTime, "data_i", piData.ToString(), SignalFormat.Unsigned);
        }


        /// <summary>
        /// The data at each step equals its time, so a value seen at a stage tells which step it
        /// entered. Ready is high at times 2 to 7 and 11, and stall is high at 5 and 6, with a
        /// pause at 6. Times 13 to 15 only show outputs, with no new inputs.
        /// </summary>
        public override bool GenerateHardwareScripts()
        {
            HardwareScript oHardwareScript = HardwareScripts.NewScript("test");

            // Time 0 sets every input low, and the first view comes at time 1.
            SetInputs(oHardwareScript, 0, 0, 0, 0);
            ShowOutputs(oHardwareScript, 1);

            SetInputs(oHardwareScript, 2, 0, 2, 1);
            ShowOutputs(oHardwareScript, 2);
            SetInputs(oHardwareScript, 3, 0, 3, 1);
            ShowOutputs(oHardwareScript, 3);
            SetInputs(oHardwareScript, 4, 0, 4, 1);
            ShowOutputs(oHardwareScript, 4);
            SetInputs(oHardwareScript, 5, 1, 5, 1);
            ShowOutputs(oHardwareScript, 5);
            SetInputs(oHardwareScript, 6, 1, 6, 1);
            ShowOutputs(oHardwareScript, 6);

            oHardwareScript.Pause(6);

            SetInputs(oHardwareScript, 7, 0, 7, 1);
            ShowOutputs(oHardwareScript, 7);
            SetInputs(oHardwareScript, 8, 0, 8, 0);
            ShowOutputs(oHardwareScript, 8);
            SetInputs(oHardwareScript, 9, 0, 9, 0);
            ShowOutputs(oHardwareScript, 9);
            SetInputs(oHardwareScript, 10, 0, 10, 0);
            ShowOutputs(oHardwareScript, 10);
            SetInputs(oHardwareScript, 11, 0, 11, 1);
            ShowOutputs(oHardwareScript, 11);
            SetInputs(oHardwareScript, 12, 0, 12, 0);
            ShowOutputs(oHardwareScript, 12);
            ShowOutputs(oHardwareScript, 13);
            ShowOutputs(oHardwareScript, 14);
            ShowOutputs(oHardwareScript, 15);

            return true;
        }

    }
}

/*
 * Builds a three-stage pipeline test. Three PipelineBufferStage instances on the main clock and
 * reset are chained output to input. The host drives pipe1's data and data-ready inputs and
 * pipe3's output stall, and each stage's output data and ready are viewed. ConfigureSignalViews
 * reads the stage fields that GenerateStructure sets, so it must run after it.
 */
namespace RapidHDL
{
    using RapidHDL.PipeLine;

    public class TestPipeLineBufferStage : RapidHardware
    {
        PipelineStage oPipe1;
        PipelineStage oPipe2;
        PipelineStage oPipe3;

        /// <summary>
        /// Turns off the start signal and requests a remote hardware build with SDRAM and a clock
        /// frequency of 10.
        /// </summary>
        public override bool ConfigureSettings()
        {
            this.Settings.UseStart = false;
            this.Settings.BuildHardware = true;
            this.Settings.ForceBuildHardware = false;
            this.Settings.RunFromXilinx = true;
            this.Settings.ClockFrequency = 10;
            this.Settings.UseSDRAM = true;
            this.Settings.BuildRemote = true;

            return true;
        }

        public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
        {
            // All three stages get the same clock, reset and final argument 5, so they differ only
            // in name.
            this.oPipe1 = new PipelineBufferStage(TopLevelComponent, "pipe1", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 5);
            this.oPipe2 = new PipelineBufferStage(TopLevelComponent, "pipe2", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 5);
            this.oPipe3 = new PipelineBufferStage(TopLevelComponent, "pipe3", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 5);

            // The joins form the chain pipe1 -> pipe2 -> pipe3, leaving pipe1's input bus and
            // pipe3's output bus as the ends the host reaches.
            oPipe1.OutputBus.Join(oPipe2.InputBus);
            oPipe2.OutputBus.Join(oPipe3.InputBus);

            this.SystemInterface.AddSignalSource("stall_i", oPipe3.OutputBus.Stall, 0);
            this.SystemInterface.AddSignalSource("data_i", oPipe1.InputBus.Data, 0);
            this.SystemInterface.AddSignalSource("data_ready_i", oPipe1.InputBus.DataReady, 0);

            TopLevelComponent.TestBusWrite.Join(0);

            return true;
        }

        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {
            this.SystemInterface.AddSignalView("pipe1_ready_o", oPipe1.OutputBus.DataReady);
            this.SystemInterface.AddSignalView("pipe2_ready_o", oPipe2.OutputBus.DataReady);
            this.SystemInterface.AddSignalView("pipe3_ready_o", oPipe3.OutputBus.DataReady);
            this.SystemInterface.AddSignalView("pipe1_o", oPipe1.OutputBus.Data); this.SystemInterface.FormatSignalView("pipe1_o", SignalFormat.Unsigned);
            this.SystemInterface.AddSignalView("pipe2_o", oPipe2.OutputBus.Data); this.SystemInterface.FormatSignalView("pipe2_o", SignalFormat.Unsigned);
            this.SystemInterface.AddSignalView("pipe3_o", oPipe3.OutputBus.Data); this.SystemInterface.FormatSignalView("pipe3_o", SignalFormat.Unsigned);
            // stall_o reads the stall on pipe1's output bus, the link to pipe2, so the script can
            // see whether a stall raised at pipe3 reaches the front. data_ready_o views the same
            // signal as pipe3_ready_o.
            this.SystemInterface.AddSignalView("stall_o", oPipe1.OutputBus.Stall);
            this.SystemInterface.AddSignalView("data_ready_o", oPipe3.OutputBus.DataReady);

            return true;
        }

        private void ShowOutputs(HardwareScript poScript, int piTime)
        {
            poScript.SignalView(piTime, "pipe1_o");
            poScript.SignalView(piTime, "pipe1_ready_o");
            poScript.SignalView(piTime, "pipe2_o");
            poScript.SignalView(piTime, "pipe2_ready_o");
            poScript.SignalView(piTime, "pipe3_o");
            poScript.SignalView(piTime, "pipe3_ready_o");
            poScript.SignalView(piTime, "stall_o");
            poScript.SignalView(piTime, "data_ready_o");
            poScript.Echo(piTime, "----");
        }

        /// <summary>
        /// Parameters run stall, data, ready, while the writes go stall, ready, data. All three are
        /// set at the same time stamp.
        /// </summary>
        private void SetInputs(HardwareScript poScript, int piTime, int piStall, int piData, int piDataReady)
        {
            poScript.SignalOut(piTime, "stall_i", piStall.ToString());
            poScript.SignalOut(piTime, "data_ready_i", piDataReady.ToString());
            poScript.SignalOut(piTime, "data_i", piData.ToString(), SignalFormat.Unsigned);
        }

        /// <summary>
        /// Each data value equals its time stamp, so words can be traced by number. Inputs are zero
        /// at 0 and words 2 to 4 are sent freely. Stall goes high at 5 and 6 while words 5 and 6
        /// are offered, then the script pauses. Stall drops for words 7 and 8, ready is low at 9
        /// and 10, and word 11 is sent alone. Times 13 to 15 only view outputs.
        /// </summary>
        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript;

            oScript = this.HardwareScripts.NewScript("test");

            SetInputs(oScript, 0, 0, 0, 0);
            ShowOutputs(oScript, 1);


            SetInputs(oScript, 2, 0, 2, 1);
            ShowOutputs(oScript, 2);

            SetInputs(oScript, 3, 0, 3, 1);
            ShowOutputs(oScript, 3);

            SetInputs(oScript, 4, 0, 4, 1);
            ShowOutputs(oScript, 4);

            SetInputs(oScript, 5, 1, 5, 1);
            ShowOutputs(oScript, 5);

            SetInputs(oScript, 6, 1, 6, 1);
            ShowOutputs(oScript, 6);

            oScript.Pause(6);

            SetInputs(oScript, 7, 0, 7, 1);
            ShowOutputs(oScript, 7);

            SetInputs(oScript, 8, 0, 8, 1);
            ShowOutputs(oScript, 8);

            SetInputs(oScript, 9, 0, 9, 0);
            ShowOutputs(oScript, 9);

            SetInputs(oScript, 10, 0, 10, 0);
            ShowOutputs(oScript, 10);

            SetInputs(oScript, 11, 0, 11, 1);
            ShowOutputs(oScript, 11);

            SetInputs(oScript, 12, 0, 12, 0);
            ShowOutputs(oScript, 12);
            ShowOutputs(oScript, 13);
            ShowOutputs(oScript, 14);
            ShowOutputs(oScript, 15);
            
            return true;
        }

    }
}

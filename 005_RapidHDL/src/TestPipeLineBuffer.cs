/*
 * Tests a three-stage, five-bit PipelineBuffer on its own. The buffer's input data, input
 * data-ready and output-side stall are exposed as signal sources the script drives. Each stage's
 * output, along with the buffer's stall, data and ready outputs, is exposed as a view. The script
 * sets inputs and prints views clock by clock: first it feeds words, then holds stall high while
 * words keep arriving, then releases stall and lets the buffer drain.
 */
namespace RapidHDL
{
    public class TestPipeLineBuffer : RapidHardware
    {
        /// <summary>
        /// These are set in GenerateStructure and read in ConfigureSignalViews, so
        /// GenerateStructure must have run first or the view setup finds them null.
        /// </summary>
        PipelineStage oPipe1;
        PipelineStage oPipe2;
        PipelineStage oPipe3;
        PipelineBuffer oBuffer;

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

            // Arguments 5 and 3 give a 5-bit data path and three stages; Stages[0] to Stages[2]
            // below rely on that count.
            oBuffer = new PipelineBuffer(TopLevelComponent,
                "buffer", TopLevelComponent.MainClock, 
                TopLevelComponent.MainReset, 5, 3);



            oPipe1 = oBuffer.Stages[0];
            oPipe2 = oBuffer.Stages[1];
            oPipe3 = oBuffer.Stages[2];


            // Set up main input signals
            this.SystemInterface.AddSignalSource(
                "stall_i", oBuffer.OutputBus.Stall, 0);
            // These are the signals the script drives, each starting at 0: stall_i feeds the
            // buffer's output-side stall, and data_i and data_ready_i feed its input side.
            this.SystemInterface.AddSignalSource(
                "data_i", oBuffer.InputBus.Data, 0);
            this.SystemInterface.AddSignalSource(
                "data_ready_i", oBuffer.InputBus.DataReady, 0);


            TopLevelComponent.TestBusWrite.Join(0);
            return true;
        }


        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {
            // ShowOutputs must use these exact view names; _o marks a view and _i a driven source.
            this.SystemInterface.AddSignalView("pipe1_ready_o", oPipe1.OutputBus.DataReady);
            this.SystemInterface.AddSignalView("pipe2_ready_o", oPipe2.OutputBus.DataReady);
            this.SystemInterface.AddSignalView("pipe3_ready_o", oPipe3.OutputBus.DataReady);

            this.SystemInterface.AddSignalView("pipe1_o", oPipe1.OutputBus.Data);
            this.SystemInterface.FormatSignalView("pipe1_o", SignalFormat.Unsigned);


            this.SystemInterface.AddSignalView("pipe2_o", oPipe2.OutputBus.Data);
            this.SystemInterface.FormatSignalView("pipe2_o", SignalFormat.Unsigned);

            this.SystemInterface.AddSignalView("pipe3_o", oPipe3.OutputBus.Data);
            this.SystemInterface.FormatSignalView("pipe3_o", SignalFormat.Unsigned);

            this.SystemInterface.AddSignalView("stall_o", oBuffer.InputBus.Stall);
            this.SystemInterface.AddSignalView("data_o", oBuffer.OutputBus.Data);
            this.SystemInterface.AddSignalView("data_ready_o", oBuffer.OutputBus.DataReady);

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


            poScript.Echo(piTime, "*******************");


            poScript.SignalView(piTime, "stall_o");
            poScript.SignalView(piTime, "data_o");
            poScript.SignalView(piTime, "data_ready_o");

            poScript.Echo(piTime, "----");

        }

        /// <summary>
        /// Schedules all three inputs at clock piTime. Stall and ready use each source's own
        /// format, while data is given as Unsigned so the decimal string is taken as a number.
        /// </summary>
        private void SetInputs(HardwareScript poScript, int piTime, 
            int piStall, int piData, int piDataReady)
        {
            poScript.SignalOut(piTime, "stall_i", piStall.ToString());
            poScript.SignalOut(piTime, "data_ready_i", piDataReady.ToString());
            poScript.SignalOut(piTime, "data_i", piData.ToString(), SignalFormat.Unsigned);
        }

        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript = this.HardwareScripts.NewScript("test");

            // no pipe data; flushing out this reset is the point of
            // these first few tests
            SetInputs(oScript, 0, 0, 0, 0);
            // Inputs are zero from clock 0 and the first views come at clock 1, showing the buffer
            // with nothing entering.
            ShowOutputs(oScript, 1);

            // From clock 2 to 4, data equals the clock number, with ready high and stall low;
            // every value used, up to 12, fits in five bits.
            SetInputs(oScript, 2, 0, 2, 1);
            ShowOutputs(oScript, 2);

            SetInputs(oScript, 3, 0, 3, 1);
            ShowOutputs(oScript, 3);

            SetInputs(oScript, 4, 0, 4, 1);
            ShowOutputs(oScript, 4);

            // From clock 5, the downstream stall is high while ready stays high, so words 5 to 7
            // arrive at a three-stage buffer that cannot empty.
            SetInputs(oScript, 5, 1, 5, 1);
            ShowOutputs(oScript, 5);

            SetInputs(oScript, 6, 1, 6, 1);
            ShowOutputs(oScript, 6);

            // one more ready while stalled - should end up stalled
            oScript.Pause(6);

            SetInputs(oScript, 7, 1, 7, 1);
            ShowOutputs(oScript, 7);


            // Stall drops at clock 8 while one more word is offered, letting the stored words move
            // on.
            SetInputs(oScript, 8, 0, 8, 1);
            ShowOutputs(oScript, 8);


            // Ready is low at clocks 9 and 10, clock 11 offers a single word, and clock 12 offers
            // none.
            SetInputs(oScript, 9, 0, 9, 0);
            ShowOutputs(oScript, 9);

            SetInputs(oScript, 10, 0, 10, 0);
            ShowOutputs(oScript, 10);

            SetInputs(oScript, 11, 0, 11, 1);
            ShowOutputs(oScript, 11);

            SetInputs(oScript, 12, 0, 12, 0);
            ShowOutputs(oScript, 12);

            // Clocks 13 to 15 only print views, giving the remaining words time to leave the
            // buffer.
            ShowOutputs(oScript, 13);
            ShowOutputs(oScript, 14);
            ShowOutputs(oScript, 15);

            return true;
        }
    }
}

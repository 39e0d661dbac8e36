/*
 * Tests a PipelineSerializer fed by a PipelineBuffer. The host drives the buffer's input data and
 * ready and the serializer's output stall. It views the serializer's ports along with its
 * state-machine states and staged input data. ConfigureSignalViews reads fields that
 * GenerateStructure sets and reaches into the serializer's oStateMachine and oInputStage, so the
 * state names used there must exist in that state machine.
 */
namespace RapidHDL
{
    using RapidHDL.PipeLine;

    public class TestPipelineSerializer : RapidHardware
    {
        PipelineSerializer oSerializer;
        PipelineBuffer oBuffer;

        /// <summary>
        /// Same options as the buffer-stage test, except that BuildRemote is false.
        /// </summary>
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
            TopLevelComponent.TestBusWrite.Join(0);

            this.oSerializer = new PipelineSerializer(TopLevelComponent, "serializer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 6, 2);
            this.oBuffer = new PipelineBuffer(TopLevelComponent, "buffer", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 6, 4);

            // Joining the serializer's input to the buffer's output puts the buffer first, so host
            // data passes through the buffer before reaching the serializer.
            oSerializer.InputBus.Join(oBuffer.OutputBus);

            this.SystemInterface.AddSignalSource("data_i", oBuffer.InputBus.Data, 0);
            this.SystemInterface.AddSignalSource("data_ready_i", oBuffer.InputBus.DataReady, 0);
            this.SystemInterface.AddSignalSource("stall_i", oSerializer.OutputBus.Stall, 0);

            return true;
        }

        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {
            this.SystemInterface.AddSignalView("data_o", oSerializer.OutputBus.Data);
            this.SystemInterface.AddSignalView("data_ready_o", oSerializer.OutputBus.DataReady);
            this.SystemInterface.AddSignalView("stall_o", oSerializer.InputBus.Stall);
            // StateCurrent takes the state's name as a string, so these strings must match the
            // names the serializer gives its states.
            this.SystemInterface.AddSignalView("state_0", oSerializer.oStateMachine.StateCurrent("state_0"));
            this.SystemInterface.AddSignalView("state_1", oSerializer.oStateMachine.StateCurrent("state_1"));
            this.SystemInterface.AddSignalView("state_2", oSerializer.oStateMachine.StateCurrent("state_2"));
            this.SystemInterface.AddSignalView("state_reset", oSerializer.oStateMachine.StateCurrent("state_reset"));
            this.SystemInterface.AddSignalView("data_in", oSerializer.InputBus.Data);
            this.SystemInterface.AddSignalView("data_ready_in", oSerializer.InputBus.DataReady);
            this.SystemInterface.AddSignalView("data_staged", oSerializer.oInputStage.OutputBus.Data);

            return true;
        }

        private void ViewOutputs(HardwareScript poScript, int piTime)
        {
            poScript.Echo(piTime, "======================================== Time : " + piTime.ToString());
            poScript.SignalView(piTime, "data_o");
            poScript.SignalView(piTime, "data_ready_o");
            poScript.SignalView(piTime, "stall_o");
            poScript.SignalView(piTime, "state_reset");
            poScript.SignalView(piTime, "state_0");
            poScript.SignalView(piTime, "state_1");
            poScript.SignalView(piTime, "state_2");
            poScript.SignalView(piTime, "data_in");
            poScript.SignalView(piTime, "data_ready_in");
            poScript.SignalView(piTime, "data_staged");
            poScript.Echo(piTime, "=====***********************************");
        }

        /// <summary>
        /// Argument order here is data, ready, stall, unlike the buffer-stage test's stall, data,
        /// ready.
        /// </summary>
        private void SetInputs(HardwareScript poScript, int piTime, int piData, int piDataReady, int piStall)
        {
            poScript.SignalOut(piTime, "data_i", piData.ToString(), SignalFormat.Unsigned);
            poScript.SignalOut(piTime, "data_ready_i", piDataReady.ToString());
            poScript.SignalOut(piTime, "stall_i", piStall.ToString());
        }

        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript;

            oScript = this.HardwareScripts.NewScript("test");


            oScript.NoReset = false;
            // Words 3, 9, 27 and 34 are offered with ready at times 2 to 5, and ready drops at 6.
            // Word 12 comes alone at 21. From 30 to 34 stall is held high while 12 and 15 are
            // offered with ready at 31 and 33. Stall is released at 35.
            SetInputs(oScript, 2, 3, 1, 0);
            SetInputs(oScript, 3, 9, 1, 0);
            SetInputs(oScript, 4, 27, 1, 0);
            SetInputs(oScript, 5, 34, 1, 0);
            SetInputs(oScript, 6, 0, 0, 0);
            SetInputs(oScript, 21, 12, 1, 0);
            SetInputs(oScript, 22, 15, 0, 0);

            SetInputs(oScript, 30, 15, 0, 1);
            SetInputs(oScript, 31, 12, 1, 1);
            SetInputs(oScript, 32, 12, 0, 1);
            SetInputs(oScript, 33, 15, 1, 1);
            SetInputs(oScript, 34, 15, 0, 1);
            SetInputs(oScript, 35, 15, 0, 0);
            // Views run from time 29 through 40, twelve samples, so they cover the stalled period
            // and what follows; nothing before 29 is viewed.
            for (int i = 29; i < 41; i++)
                this.ViewOutputs(oScript, i);

            return true;
        }

    }
}

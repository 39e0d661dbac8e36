namespace RapidHDL
{
    /**
     * Create, name and connect all the hardware to be used during simulation in the GenerateStructure function.
     * Create the signal views in ConfigureSignalViews.
     * */
    public class DemoStateMachine : RapidHardware
    {

        /// <summary>
        /// Configure the RapidHardware Settings
        /// </summary>
        /// <returns></returns>
        public override bool ConfigureSettings()
        {
            this.Settings.UseStart = false;

            this.Settings.BuildHardware = false;
            this.Settings.ForceBuildHardware = false;
            this.Settings.RunFromXilinx = true;
            this.Settings.ClockFrequency = 1;
            this.Settings.UseSDRAM = true;
            this.Settings.BuildRemote = true;
            this.Settings.UseTestBus = true;

            return true;
        }
        /// <summary>
        /// Generate the hardware components and give them names.
        /// </summary>
        /// <param name="TopLevelComponent"></param>
        /// <returns></returns>
        public override bool GenerateStructure( TopLevelComponent TopLevelComponent)
        {
            UpCounter UpCount = new UpCounter(TopLevelComponent, "counter", TopLevelComponent.MainClock, 14, true, true, 0, 20, 2);
            this.SystemInterface.AddSignalSource("enable",UpCount.EnableIn,1);
            UpCount.ResetIn.Connection = TopLevelComponent.MainReset;

            TopLevelComponent.TestBusWrite.ConnectSubset(0, 0, UpCount.CountOut, 4, 4);
            TopLevelComponent.TestBusWrite.ConnectSubset(1, 12, Operators.CONST(TopLevelComponent, 0, 12), 0, 11);

            StateMachine demoStateMachine = new StateMachine(TopLevelComponent, "state_machine", TopLevelComponent.MainClock);
            demoStateMachine.ResetIn.Connection = TopLevelComponent.MainReset;

            NodeVector GoNodeVector = new NodeVector(TopLevelComponent, "GO_I", 1);
            NodeVector FinishNodeVector = new NodeVector(TopLevelComponent, "FINISH_I", 1);
            this.SystemInterface.AddSignalSource("Go", GoNodeVector, 1);
            this.SystemInterface.AddSignalSource("Finish", FinishNodeVector, 0);

            demoStateMachine.AddState("state_a");
            demoStateMachine.AddState("state_b");
            demoStateMachine.AddState("state_c");
            demoStateMachine.AddState("state_d");
            demoStateMachine.AddState("state_e");

            // state_a is the state entered on reset.
            demoStateMachine.SetDefaultState("state_a");
            // The machine goes a to b on Go, then b to c, then c to d on Finish or c to e
            // otherwise. From d it returns to a, and from e to b, so b, c, e repeats until Finish
            // is set.
            demoStateMachine.StateTransition("state_a", GoNodeVector,"state_b");
            demoStateMachine.StateTransition("state_b","state_c");
            // The two conditions on state_c are complements, so only one of these transitions can
            // fire. Their order therefore does not change the result here.
            demoStateMachine.StateTransition("state_c",Operators.NOT(TopLevelComponent,FinishNodeVector),"state_e"); // highest to lowest
            demoStateMachine.StateTransition("state_c",FinishNodeVector,"state_d");
            demoStateMachine.StateTransition("state_d","state_a");
            demoStateMachine.StateTransition("state_e","state_b");
            
            return true;
        }
        /// <summary>
        /// Create signal objects.  Signal sources allow the user to set a design value during simulation.
        /// Signal view objects can monitor any named subcomponent added in the GenerateStructure function.
        /// </summary>
        /// <param name="TopLevelComponent"></param>
        /// <returns></returns>
        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {
            // The path is the component name given in GenerateStructure followed by the node name.
            // Renaming the counter breaks this view.
            this.SystemInterface.AddSignalView("count", "counter.COUNT_O");
            this.SystemInterface.FormatSignalView("count", SignalFormat.Unsigned);
            this.SystemInterface.AddSignalView("state_machine.current_state.DATA_O");

            return true;
        }
    }
}

/*
 * Builds a register whose next value comes from a two-input mux: the data input when the one-bit
 * reset is 0, and the reset value when it is 1. With an asynchronous reset, the register is
 * clocked by a local clock sink fed by the OR of the incoming clock and the reset. Otherwise it
 * uses the incoming clock directly. When enable is requested, reset is ORed into the enable, so a
 * reset still loads while enable is low. The test pair builds a 3-bit instance under the top-level
 * component and checks a reset followed by two data loads.
 */
namespace RapidHDL
{
    public class ResetReg : Component
    {
        public NodeVector InputNodes;
        public NodeVector OutputNodes;
        public NodeVector EnableNodes;
        public NodeVector ResetIn;
        public NodeVector ResetTo;
        public ClockComponent ClockIn;
        /// <summary>
        /// The register and mux are added as children of this component by the base constructor,
        /// which calls AddComponent on the parent.
        /// </summary>
        RegisterComponent oRegisterComponent;
        Mux oMux;

        public ResetReg(Component poParentComponent, string psName, ClockComponent poClockIn, int piInputWidth, bool pbRisingEdge, bool pbEnable, bool pbAsyncReset)
            : base(poParentComponent, psName)
        {
            InputNodes = CreateNodeVector("INPUT_I", piInputWidth);
            OutputNodes = CreateNodeVector("OUTPUT_I", piInputWidth);

            ResetIn = CreateNodeVector("RESET_I", 1);
            NodeVector oTempNodeVector;
            if (pbAsyncReset)
            {
                ClockIn = new ClockSink(this, "clk_async_reset");
                // ResetIn is created above, so the reset is ORed into the clock.
                oTempNodeVector = Operators.OR(this, poClockIn.ClockOut, ResetIn);
                ClockIn.ClockIn.Connection = oTempNodeVector;
            }
            else
            {
                ClockIn = poClockIn;
            }
            oRegisterComponent = new RegisterComponent(this, "register", ClockIn, piInputWidth, pbRisingEdge, pbEnable);
            OutputNodes.Connection = oRegisterComponent.OutputNodes;

            ResetTo = CreateNodeVector("RESET_VALUE_I", piInputWidth);
            oMux = new Mux(this, "reset_mux", piInputWidth, 2);
            // Mux input 0 carries the data and input 1 the reset value, so the single reset bit
            // picks between them.
            oMux.SelectNodes.Connection = ResetIn;
            oMux.InputNodes[0].Connection = InputNodes;
            oMux.InputNodes[1].Connection = ResetTo;
            oRegisterComponent.InputNodes.Connection = oMux.OutputNodes;

            if (pbEnable)
            {
                // EnableNodes is created only here, so it stays null when pbEnable is false.
                EnableNodes = CreateNodeVector("ENABLE_I", 1);
                oTempNodeVector = Operators.OR(this, ResetIn, EnableNodes);
                oTempNodeVector.Connection = oRegisterComponent.EnableNodes;
            }
        }


        protected override Component TestBuildStructure(Component poTopComponent, string psTestName)
        {
            NodeVector nvInputs = poTopComponent.CreateNodeVector("data_i", 3, NodeFlowType.Source);
            NodeVector nvReset = poTopComponent.CreateNodeVector("reset", 1, NodeFlowType.Source);

            TopLevelComponent poTopLevel = (TopLevelComponent)poTopComponent;
            poTopLevel.AddMainClock(1);
            // Arguments give a width of 3, a rising edge, no enable and a synchronous reset.
            ResetReg oResetReg = new ResetReg(poTopLevel, "test_reg", poTopLevel.MainClock, 3, true, false, false);
            oResetReg.ResetIn.Connection = nvReset;
            // The constant 5 at width 3 is 101, which is the value the reset check expects.
            oResetReg.ResetTo.Connection = Operators.CONST(poTopLevel, 5, 3);
            oResetReg.InputNodes.Connection = nvInputs;
            Utility.SinkExtraBits(poTopLevel, oResetReg.OutputNodes);
            return oResetReg;
        }

        protected override string TestComponent(Clock poClock, Component poTestComponent, string psTestName)
        {
            poTestComponent.SimulationStabilizeComponent();
            ResetReg oResetReg = (ResetReg)poTestComponent;
            // The leading dot leaves an empty component path, so GetComponent returns the parent
            // itself and looks up "data_i" there.
            NodeVector nvInputs = poTestComponent.ParentComponent.GetNodeVector(".data_i");
            NodeVector nvReset = poTestComponent.ParentComponent.GetNodeVector(".reset");

            nvReset.SimulatedNodeVectorAsString = "1";
            nvInputs.SimulatedNodeVectorAsString = "111";
            poClock.DoClock(4.0);
            if (oResetReg.OutputNodes.ToString() != "101") return "fail reset test";

            nvReset.SimulatedNodeVectorAsString = "0";
            nvInputs.SimulatedNodeVectorAsString = "111";
            poClock.DoClock(4.0);
            if (oResetReg.OutputNodes.ToString() != "111") return "fail 111";
            nvReset.SimulatedNodeVectorAsString = "0";
            nvInputs.SimulatedNodeVectorAsString = "100";
            poClock.DoClock(4.0);
            if (oResetReg.OutputNodes.ToString() != "100") return "fail 100";

            // Any failed check returns its message before this point, so an empty result means all
            // three checks passed.
            poTestComponent.ParentComponent.DebugDump(0);

            return "";
        }


    }
}

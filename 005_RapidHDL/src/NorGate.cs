namespace RapidHDL
{
    /// <summary>
    /// A really simple Nor gate.
    /// </summary>
    class NorGate : TruthTableComponent
    {
        /// <summary>
        /// Nodevector of nor gate inputs.
        /// </summary>
        public NodeVector InputNodes;

        /// <summary>
        /// Nodevector of nor gate outputs.
        /// </summary>
        public NodeVector OutputNodes;

		private int iInputWidth;

        /// <summary>
        /// Nor Gate Constructor.
        /// </summary>
        /// <param name="poParentComponent">Parent of this nor gate, usually the top level component.</param>
        /// <param name="psName">Name of this Nor Gate</param>
        /// <param name="piInputWidth">Width of Input Bus</param>
        public NorGate(Component poParentComponent, string psName, int piInputWidth)
            : base(poParentComponent, psName)
        {
    		// GenerateTruthTable builds its entries from iInputWidth rather than from InputNodes,
    		// so the field is set before the table is requested.
    		iInputWidth = piInputWidth;
			this.GetTruthTable("NorGate", iInputWidth, 1);
			this.InputNodes = this.CreateNodeVector("In", iInputWidth, NodeFlowType.Sink);
			this.OutputNodes = this.CreateNodeVector("Out", 1, NodeFlowType.Source);
        }

        /// <summary>
        /// Generates the nor truth table.
        /// </summary>
        protected override void GenerateTruthTable()
        {
            // Only the all-zero input yields 1, for example "000" at width 3. The default entries
            // give 0 for every other pattern.
            this.TruthTable.AddTableEntry("default", "0");
            string sZeroValue = "";
            sZeroValue = sZeroValue.PadRight(iInputWidth, '0');
            this.TruthTable.AddTableEntry(sZeroValue, "1");
            this.TruthTable.AddTableEntry("default-X*1", "0");
        }

        /// <summary>
        /// Transform to Verilog.
        /// </summary>
        /// <returns></returns>
        public override bool TransformStructureToVerilog()
        {
            this.WriteVerilogLookupTable();
            return true;
        }

        /// <summary>
        /// Build a test structure for this component.
        /// </summary>
        /// <param name="poTopComponent">Base component for test environment.</param>
        /// <param name="psTestName">Name of the test</param>
        /// <returns>New test component.</returns>
        protected override Component TestBuildStructure(Component poTopComponent, string psTestName)
        {
            // Three inputs, matching the three-bit patterns that TestComponent drives.
            return new NorGate(poTopComponent, "testNor", 3);            
        }

        /// <summary>
        /// Test this nor gate.
        /// </summary>
        /// <param name="poClock">The system clock.</param>
        /// <param name="poTestComponent">This NOR Gate instance</param>
        /// <param name="psTestName">Name of this test, used for error reporting.</param>
        /// <returns>Test status</returns>
        protected override string TestComponent(Clock poClock, Component poTestComponent, string psTestName)
        {
            string sStatus;
            NorGate oNorGate = (NorGate)poTestComponent;

            // sStatus names each case before its check, so a failure returns that case's pattern.
            // An empty string means every case passed.
            sStatus = "001 = 0";
            oNorGate.InputNodes[0].NodeState = NodeState.High;
            oNorGate.InputNodes[1].NodeState = NodeState.Low;
            oNorGate.InputNodes[2].NodeState = NodeState.Low;
            // Each case clocks once so the new inputs reach the output before it is read.
            poClock.DoClock(1);
            if (oNorGate.OutputNodes[0].NodeState != NodeState.Low) return sStatus;

            sStatus = "011 = 0";
            oNorGate.InputNodes[2].NodeState = NodeState.High;
            poClock.DoClock(1);
            if (oNorGate.OutputNodes[0].NodeState != NodeState.Low) return sStatus;

            sStatus = "000 = 1";
            oNorGate.InputNodes[0].NodeState = NodeState.Low;
            oNorGate.InputNodes[1].NodeState = NodeState.Low;
            oNorGate.InputNodes[2].NodeState = NodeState.Low;
            poClock.DoClock(1);
            if (oNorGate.OutputNodes[0].NodeState != NodeState.High) return sStatus;

            sStatus = "x11 = 0";
            // An undefined input alongside a high input must still give Low.
            oNorGate.InputNodes[0].NodeState = NodeState.Undefined;
            oNorGate.InputNodes[1].NodeState = NodeState.High;
            oNorGate.InputNodes[2].NodeState = NodeState.High;
            poClock.DoClock(1);
            if (oNorGate.OutputNodes[0].NodeState != NodeState.Low) return sStatus;

            sStatus = "x00 = x";
            oNorGate.InputNodes[0].NodeState = NodeState.Undefined;
            oNorGate.InputNodes[1].NodeState = NodeState.Low;
            oNorGate.InputNodes[2].NodeState = NodeState.Low;
            poClock.DoClock(1);
            if (oNorGate.OutputNodes[0].NodeState != NodeState.Undefined) return sStatus;

            return "";
        }

    }
}

/*
 * An OR gate over a given number of input bits, built as a truth-table component. The table is
 * generated from three entries, Verilog is emitted as a lookup table, and a self-test drives a
 * 3-input gate through four cases.
 */
namespace RapidHDL
{
    public class OrGate : TruthTableComponent
    {
        public NodeVector InputNodes;
        public NodeVector OutputNodes;

        private int iInputWidth;

        public OrGate(Component poParentComponent, string psName, int piInputWidth) :
            base(poParentComponent, psName)
        {
            iInputWidth = piInputWidth;
            GetTruthTable("OrGate", iInputWidth, 1);
            InputNodes = CreateNodeVector("In", iInputWidth, NodeFlowType.Sink);
            OutputNodes = CreateNodeVector("Out", 1, NodeFlowType.Source);
        }

        /// <summary>
        /// Entries are a default of 1, the all-zero input row mapping to 0, and a further
        /// "default-X*1" entry giving 1. For width 3 the zero row is "000".
        /// </summary>
        protected override void GenerateTruthTable()
        {
            this.TruthTable.AddTableEntry("default", "1");
            string s = "";
            s = s.PadRight(iInputWidth, '0');
            this.TruthTable.AddTableEntry(s, "0");
            this.TruthTable.AddTableEntry("default-X*1", "1");
        }

        public override bool TransformStructureToVerilog()
        {
            WriteVerilogLookupTable();
            return true;
        }

        protected override Component TestBuildStructure(Component poTopComponent, string psTestName)
        {
            return new OrGate(poTopComponent, "testOr", 3);
        }

        /// <summary>
        /// Returns the label of the first case whose output is wrong, or an empty string when all
        /// pass. Each case sets inputs and then runs one clock step so the output is recomputed.
        /// </summary>
        protected override string TestComponent(Clock poClock, Component poTestComponent, string psTestName)
        {
            string s;
            OrGate oOr = (OrGate)poTestComponent;
            s = "001 = 1";

            oOr.InputNodes[0].NodeState = NodeState.High;
            oOr.InputNodes[1].NodeState = NodeState.Low;
            oOr.InputNodes[2].NodeState = NodeState.Low;
            poClock.DoClock(1.0);
            if (oOr.OutputNodes[0].NodeState != NodeState.High) return s;

            s = "011 = 1";
            oOr.InputNodes[2].NodeState = NodeState.High;
            poClock.DoClock(1.0);
            if (oOr.OutputNodes[0].NodeState != NodeState.High) return s;

            s = "000 = 0";
            oOr.InputNodes[0].NodeState = NodeState.Low;
            oOr.InputNodes[1].NodeState = NodeState.Low;
            oOr.InputNodes[2].NodeState = NodeState.Low;
            poClock.DoClock(1.0);
            if (oOr.OutputNodes[0].NodeState != NodeState.Low) return s;

            // Only input 2 becomes undefined while the others are low, and the output must then be
            // undefined rather than low.
            s = "x00 = x";
            oOr.InputNodes[2].NodeState = NodeState.Undefined;
            poClock.DoClock(1.0);
            if (oOr.OutputNodes[0].NodeState != NodeState.Undefined) return s;

            return "";
        }
    }
}

/*
 * A parameterised AND gate built as a truth-table component. It has iInputWidth input nodes and
 * one output node. The table holds only a default-low entry, an all-ones key mapped to high, and
 * an entry that handles undefined inputs. Verilog output is the generic lookup table. A self-test
 * drives a 3-input instance through fixed input patterns on a clock and returns the name of the
 * first step that fails.
 */
using System;
namespace RapidHDL
{
    public class AndGate : TruthTableComponent
    {
        public NodeVector InputNodes;
        public NodeVector OutputNodes;
        /// <summary>
        /// Number of input bits, fixed at construction. GenerateTruthTable reads it to build the
        /// all-ones key.
        /// </summary>
        private int iInputWidth;

        public AndGate(Component poParentComponent, string psName, int piInputWidth)
            : base(poParentComponent, psName)
        {

            // Stored before GetTruthTable and before the node vectors are created, because
            // GenerateTruthTable depends on this width.
            iInputWidth = piInputWidth;
            GetTruthTable("AndGate", iInputWidth, 1);

            InputNodes = CreateNodeVector("In", iInputWidth, NodeFlowType.Sink);
            OutputNodes = CreateNodeVector("Out", 1, NodeFlowType.Source);
        }

        protected override void GenerateTruthTable()
        {
            // Any input not matched by a later entry gives 0, so only the all-ones row needs to
            // give 1.
            this.TruthTable.AddTableEntry("default", "0");

            string sOnes = "";
            // PadRight on the empty string yields exactly iInputWidth ones; for example, width 3
            // gives the key "111".
            sOnes = sOnes.PadRight(iInputWidth, '1');
            this.TruthTable.AddTableEntry(sOnes, "1");
            // As the tests below check, an undefined input with all other inputs high gives
            // Undefined, while any low input forces 0 even when other inputs are undefined.
            this.TruthTable.AddTableEntry("default-X*0", "0");
        }

        public override Boolean TransformStructureToVerilog()
        {
            WriteVerilogLookupTable();
            return true;
        }

        protected override Component TestBuildStructure(Component poTopComponent, string psTestName)
        {
            // The self-test always uses three inputs, so TestComponent indexes InputNodes 0 to 2.
            return new AndGate(poTopComponent, "testAnd", 3);
        }

        /// <summary>
        /// The steps are cumulative: each one changes only some inputs and relies on the states
        /// left by the step before. The method returns the failing step's name, or an empty string
        /// when every step passes.
        /// </summary>
        protected override string TestComponent(Clock poClock, Component poTestComponent, string psTestName)
        {
            string sTestName;
            AndGate oCmp = (AndGate)poTestComponent;

            sTestName = "001 = 0";
            oCmp.InputNodes[0].NodeState = NodeState.High;
            oCmp.InputNodes[1].NodeState = NodeState.Low;
            oCmp.InputNodes[2].NodeState = NodeState.Low;
            poClock.DoClock(1);
            if (oCmp.OutputNodes[0].NodeState != NodeState.Low)
                return sTestName;

            //| 011 = 0
            sTestName = "011 = 0";
            oCmp.InputNodes[2].NodeState = NodeState.High;
            poClock.DoClock(1);
            if (oCmp.OutputNodes[0].NodeState != NodeState.Low)
                return sTestName;
            //| 111 = 1
            sTestName = "111 = 1";
            oCmp.InputNodes[1].NodeState = NodeState.High;
            poClock.DoClock(1);
            if (oCmp.OutputNodes[0].NodeState != NodeState.High)
                return sTestName;
            //| x11 = x
            sTestName = "x11 = x";
            oCmp.InputNodes[2].NodeState = NodeState.Undefined;
            poClock.DoClock(1);
            if (oCmp.OutputNodes[0].NodeState != NodeState.Undefined)
                return sTestName;

            //| x0x = 0
            sTestName = "x0x = 0";
            oCmp.InputNodes[0].NodeState = NodeState.Undefined;
            oCmp.InputNodes[1].NodeState = NodeState.Low;
            oCmp.InputNodes[2].NodeState = NodeState.Undefined;
            poClock.DoClock(1);
            if (oCmp.OutputNodes[0].NodeState != NodeState.Low)
                return sTestName;

            // With a delay of 2 seconds, three seconds let the output settle to 1; after one more
            // second with a low input the output must still read 1 because the change has not propagated.
            sTestName = "111 combinational delay 2 sec, run 3 sec";				//delay test
            // From here on the gate has a nonzero delay, so the last two steps check timing rather
            // than logic.
            oCmp.CombinationalDelay = 2;
            oCmp.InputNodes[0].NodeState = NodeState.High;
            oCmp.InputNodes[1].NodeState = NodeState.High;
            oCmp.InputNodes[2].NodeState = NodeState.High;
            poClock.DoClock(3.0);
            if (oCmp.OutputNodes[0].NodeState != NodeState.High)
                return sTestName;

            sTestName = "110 combinational delay 2 sec, run 1 sec";				//delay test
            oCmp.InputNodes[2].NodeState = NodeState.Low;
            poClock.DoClock(1.0);

            if (oCmp.OutputNodes[0].NodeState != NodeState.High)
                return sTestName;

            return "";
        }

    }
}

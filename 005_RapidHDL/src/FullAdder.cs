/*
 * A three-input, two-output truth-table component that adds three bits. The first output character
 * is high when an odd number of inputs are high, and the second when two or more are. Verilog
 * output is the generic lookup table.
 */
using System;

namespace RapidHDL
{
    public class FullAdder : TruthTableComponent
    {
        public NodeVector InputNodes;
        public NodeVector OutputNodes;
        public FullAdder(Component poParentComponent, string psName) : base(poParentComponent,psName)
        {
            GetTruthTable("FullAdder",3,2);
            this.InputNodes = CreateNodeVector("Input",3,NodeFlowType.Sink);
            this.OutputNodes = CreateNodeVector("Output",2,NodeFlowType.Source);
        }

        protected override void GenerateTruthTable()
        {
            // Example: "011" has two high inputs, so it gives "01" — no sum bit, carry set.
            this.TruthTable.AddTableEntry("000","00");
            this.TruthTable.AddTableEntry("001","10");
            this.TruthTable.AddTableEntry("010","10");
            this.TruthTable.AddTableEntry("011","01");
            this.TruthTable.AddTableEntry("100","10");
            this.TruthTable.AddTableEntry("101","01");
            this.TruthTable.AddTableEntry("110","01");
            this.TruthTable.AddTableEntry("111","11");
        }

        public override Boolean TransformStructureToVerilog()
        {
            WriteVerilogLookupTable();
            return true;
        }
    }
}

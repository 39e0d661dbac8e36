/*
 * Gives a two-input XNOR its behaviour through a four-row truth table, one output row per input
 * pair, and writes that same table out to Verilog as a lookup table.
 */
namespace RapidHDL
{
    /// <summary>
    /// Two-input XNOR gate defined by a truth table.
    /// </summary>
    class Xnor : TruthTableComponent
    {
        public NodeVector InputNodes;
        public NodeVector OutputNodes;

        //
        // CONSTRUCTOR
        //
        public Xnor(Component poParentComponent, string psName)
            : base(poParentComponent, psName)
        {
            GetTruthTable( "Xnor", 2, 1 );
            // The two input bits form the key of each table row, so this width must match the 2
            // passed to GetTruthTable.
            InputNodes = CreateNodeVector("Input", 2, NodeFlowType.Sink);
            OutputNodes = CreateNodeVector("Output", 1, NodeFlowType.Source);
        }

        protected override void GenerateTruthTable()
        {
            // Output is 1 when both inputs are equal.
            TruthTable.AddTableEntry("00", "1");
            TruthTable.AddTableEntry("01", "0");
            TruthTable.AddTableEntry("10", "0");
            TruthTable.AddTableEntry("11", "1");
        }


        public override bool TransformStructureToVerilog()
        {
            WriteVerilogLookupTable();
            return (true);
        }
    }
}

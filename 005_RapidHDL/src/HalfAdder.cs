/*
 * Models a half adder as a four-entry lookup table over two input bits, written to Verilog as that
 * table.
 */
using System;

namespace RapidHDL
{
	/// <summary>
	/// Half Adder
	/// </summary>
	public class HalfAdder : TruthTableComponent
	{
		public NodeVector InputNodes;
		public NodeVector OutputNodes;

		public HalfAdder(Component poParentComponent, string psName) : base (poParentComponent, psName)
		{
			this.GetTruthTable("HalfAdder", 2, 2);

			this.InputNodes = this.CreateNodeVector ("Input", 2, NodeFlowType.Sink);
			this.OutputNodes = this.CreateNodeVector ("Output", 2, NodeFlowType.Source);
		}

		protected override void GenerateTruthTable ()
		{
			//store the key and output to the truth table
			this.TruthTable.AddTableEntry("00", "00");
			// Each result lists the sum and then the carry: 0+1 gives sum 1 and carry 0, written
			// "10", while 1+1 gives "01".
			this.TruthTable.AddTableEntry("01", "10");
			this.TruthTable.AddTableEntry("10", "10");
			this.TruthTable.AddTableEntry("11", "01");
		}

		public override bool TransformStructureToVerilog ()
		{
			WriteVerilogLookupTable();
			return true;
		}
	}
}

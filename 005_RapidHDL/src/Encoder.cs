/*
 * Describes a one-hot to binary encoder as a lookup table. The constructor creates the In and Out
 * vectors and then asks for a truth table named Encoder, and the Verilog output writes that table.
 * GenerateTruthTable reads both widths from these vectors, so they are created first.
 */
namespace RapidHDL
{
	/// <summary>
	/// Encoder.
	/// </summary>
	internal class Encoder : TruthTableComponent
	{
		public NodeVector InputNodes;
		public NodeVector OutputNodes;

		public Encoder(Component poParentComponent, string psName, int piInputWidth, int piOutputWidth) : base (poParentComponent, psName)
		{
			this.InputNodes = this.CreateNodeVector ("In", piInputWidth, NodeFlowType.Sink);
			this.OutputNodes = this.CreateNodeVector ("Out", piOutputWidth, NodeFlowType.Source);
			this.OutputNodes.ForcedNodeStructure = NetStructure.Output;

			this.GetTruthTable("Encoder", piInputWidth, piOutputWidth);
		}

		protected override void GenerateTruthTable ()
		{
			int iInputWidth = this.InputNodes.Nodes.Count;
			int iOutputWidth = this.OutputNodes.Nodes.Count;

			string sKey;
			string sResult;

			for (int iLoop = 0; iLoop < iInputWidth; iLoop ++)
			{	
				sResult = Conversion.IntToBinaryString(iLoop, iOutputWidth);

				// Builds a one-hot key with the 1 at position iLoop counted from the right. For
				// width 4 and iLoop 1, "000" becomes "0100" and, reversed, "0010", which maps to
				// "01" for an output width of 2.
				sKey = new string('0', iInputWidth - 1);
				sKey = sKey.Insert(iLoop, "1");
				sKey = Conversion.ReverseString(sKey);
				
				this.TruthTable.AddTableEntry(sKey, sResult);
			}
		 
			//default value for any other input
			this.TruthTable.AddTableEntry("default", Conversion.IntToBinaryString(0, iOutputWidth));
		}

		public override bool TransformStructureToVerilog ()
		{
			WriteVerilogLookupTable();
			return true;
		}
	}
}

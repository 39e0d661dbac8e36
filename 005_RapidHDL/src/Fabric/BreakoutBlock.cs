/*
 * Splits one input bus into consecutive output slices. The constructor creates OUT1, OUT2 and so
 * on with the given widths, plus an IN whose width is their sum. GenerateStructure later wires
 * each output to its slice of IN.
 */
namespace RapidHDL.Fabric
{
	public class BreakoutBlock : Block
	{
		int iOutputs = 0;
		int iInputWidth = 0;


		public BreakoutBlock(string psName, params int[] piWidths) : base(psName, "BREAKOUT")
		{
			iOutputs = 0;

			foreach (int iWidth in piWidths)
			{
				iOutputs++;
				string sOutputName = "OUT" + iOutputs.ToString();
				CreateOutput(sOutputName, iWidth);
				iInputWidth += iWidth;
			}

			CreateInput("IN", iInputWidth);
		}


		internal override void GenerateStructure()
		{
			NodeVector nvInput = ParentComponent.CreateNodeVector(Name + "_DATA_I", iInputWidth);

			Input oInput = Inputs["IN"];
			oInput.LinkNodeVector(nvInput);	


			int iStart = 0;

			for (int iOutput = 1; iOutput <= iOutputs; iOutput++)
			{
				string sOutputName = "OUT" + iOutput.ToString();

				Output oOutput = Outputs[sOutputName];
				NodeVector nvOutputData = ParentComponent.CreateNodeVector(Name + "_DATA" + iOutput.ToString() + "_O", oOutput.Width);
				oOutput.LinkNodeVector(nvOutputData);

				// Slices are taken in argument order from bit 0 up. For widths 3 and 5, OUT1 gets
				// IN bits 0..2 and OUT2 gets bits 3..7.
				oInput.NodeVector[iStart, iStart+oOutput.Width-1].Join(nvOutputData);
				iStart += oOutput.Width;
			}
		}
	} // class BreakoutBlock
} // namespace RapidHDL.Fabric

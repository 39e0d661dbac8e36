/*
 * Fabric block of kind REG that wraps a ResetReg. The constructor declares IN and OUT of the given
 * width and a LATCH control. GenerateStructure creates the register, links IN, OUT and LATCH to
 * its inputs, outputs and enable, and resets it to 0 from the block reset.
 */
using RapidHDL.Fabric;
namespace RapidHDL.Fabric
{
	/// <summary>
	/// A register block built on a reset register
	/// </summary>
	public class RegisterBlock : Block
	{
		private int iWidth;
		private bool bRisingEdge;

		public RegisterBlock(string psName, int piWidth, bool pbRisingEdge) : base(psName, "REG")
		{	
			this.iWidth = piWidth;
			this.bRisingEdge = pbRisingEdge;

			CreateInput("IN", piWidth);
			CreateOutput("OUT", piWidth); 
			CreateControlInput("LATCH");
		}		

		//build the structure
		internal override void GenerateStructure()
		{
			ResetReg oResetReg = new ResetReg(this.ParentComponent, "reg_" + this.sName, this.Clock, this.iWidth,
				this.bRisingEdge, true, false);

			this.Inputs["IN"].LinkNodeVector(oResetReg.InputNodes);
			this.Outputs["OUT"].LinkNodeVector(oResetReg.OutputNodes);
			this.ControlInputs["LATCH"].LinkNodeVector(oResetReg.EnableNodes);

			oResetReg.ResetIn.Join(this.Reset);
			oResetReg.ResetTo.Join(0);
		}
	}
}

/*
 * A stage register that also creates its own reset data register, and can link a downstream
 * pipeline synchroniser to the one held in PipeLineSync.
 */
using System.ComponentModel;

namespace RapidHDL.PipeLine
{
	/// <summary>
	/// Summary description for BufferStage.
	/// </summary>
	public class BufferStage : StageRegister
	{
		public PipelineStage PipeLineSync;
		public ResetReg DataRegister;
		ClockComponent oClock;


		public BufferStage(Component poParentComponent, string psName, ClockComponent poClock, NodeVector poReset, int piWidth) : base(poParentComponent, psName, piWidth, poClock, poReset)
		{
			oClock = poClock;
			DataRegister = new ResetReg(this, "data_reg", oClock, piWidth, true, true, false);
		}


		public void LinkDownstreamPipe(PipelineStage poPipeSync)
		{
			// Joins the downstream sync's stall output with this stage's stall input, and its
			// data-ready input with this stage's data-ready output.
			poPipeSync.OutputStall.Join(PipeLineSync.InputStall);
			poPipeSync.InputDataReady.Join(PipeLineSync.OutputDataReady);
		}


		public override void GenerateStructure()
		{
			NodeVector nvNotStalled = CreateNodeVector("enable_stalled", 1);
			NodeVector nvStalled = CreateNodeVector("enable_not_stalled", 1);



		}		
	}
} // namespace RapidHDL.PipeLine

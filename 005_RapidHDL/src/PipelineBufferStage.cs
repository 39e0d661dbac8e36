/*
 * Adds a one-entry buffer to a pipeline stage. It has a data register and a ready flag, both reset
 * to 0. A mux passes input straight through while the buffer is empty and presents the buffered
 * word once it holds one. OutputDataReady is high when either the buffer or the input has data.
 */
namespace RapidHDL
{
	/// <summary>
	/// Summary description for PipelineBufferStage.
	/// </summary>
	public class PipelineBufferStage : PipelineStage
	{
		public PipelineBufferStage(Component poParentComponent, string psName, ClockComponent poClock, NodeVector pnvReset, int piWidth):base(poParentComponent, psName, poClock,  pnvReset, piWidth)
		{
		}

		public override void GenerateStructure()
		{
			int iWidth = this.InputData.Nodes.Count;

			ResetReg rrDataReg = new ResetReg(this, "data_reg", oClock, iWidth, true, true, false);
            ResetReg rrDataReady = new ResetReg(this, "reg_data_ready", oClock, 1, true, true, false);

			Mux mBuffer = new Mux(this, "buffer_mux", iWidth, 2);

			rrDataReg.ResetIn.Join(nvReset);
			rrDataReady.ResetIn.Join(nvReset);

			rrDataReg.ResetTo.Join(0);
			rrDataReady.ResetTo.Join(0);

			rrDataReady.InputNodes.Join(InputDataReady);

			OutputDataReady.Join(rrDataReady.OutputNodes | InputDataReady);
			
			rrDataReg.InputNodes.Join(InputData);

			// MUX Output data

			mBuffer.InputNodes[1].Join(rrDataReg.OutputNodes);
			mBuffer.InputNodes[0].Join(InputData);
			mBuffer.SelectNodes.Join(rrDataReady.OutputNodes);

			mBuffer.OutputNodes.Join(OutputData);

			// The registers load when exactly one of InputStall and the ready flag is set. Stalled
			// with an empty buffer, they capture the input; unstalled with a full buffer, they
			// drain it.
			OutputEnable.Join((InputStall & !rrDataReady.OutputNodes) |
				(!InputStall & rrDataReady.OutputNodes));

			// Determines the enabling criteria for updating the registers

			rrDataReady.EnableNodes.Join(OutputEnable);
			rrDataReg.EnableNodes.Join(OutputEnable);

			// Stall is passed upstream only while the buffer is already full.
			OutputStall.Join(rrDataReady.OutputNodes & InputStall);
		}
	}
}

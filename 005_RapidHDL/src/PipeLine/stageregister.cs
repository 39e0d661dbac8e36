using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace RapidHDL.PipeLine
{
	/// <summary>
	/// Summary description for StageRegister.
	/// </summary>
	public class StageRegister : Component
	{
		public NodeVector InputData;
		public NodeVector OutputData;
		public ResetReg Data;
		public PipelineStage PipeSync;

		ClockComponent oClock;
		int iWidth;
		NodeVector nvReset;

		public List<StageRegister> DownstreamStages;



		public StageRegister(Component poParentComponent, string psName, int piWidth, ClockComponent poClock, NodeVector pnvReset) : base (poParentComponent, psName)
		{
			iWidth = piWidth;
			oClock = poClock;
			nvReset = pnvReset;
			DownstreamStages = new List<StageRegister>();
		}


		/// <summary>
		/// At least one downstream stage must be linked before GenerateStructure runs, or it
		/// throws.
		/// </summary>
		public void LinkDownstreamStage(StageRegister poDownstreamStage)
		{
			DownstreamStages.Add(poDownstreamStage);
		}


		public override void GenerateStructure()
		{
			// Create base Register
			Data = new ResetReg(this, "data_reg", oClock, iWidth, true, true, false);

			// Create Pipeline synchronizer
			PipeSync = new PipelineStage(this, "pipe_sync", oClock, nvReset, iWidth);

			// Connect data register
			Data.InputNodes.Join(InputData);		
			Data.OutputNodes.Join(OutputData);
			// The register's enable comes from the sync's enable output, so it loads with the sync's
			// data-ready bit and holds while the stage stalls.
			Data.EnableNodes.Join(PipeSync.OutputEnable);
			Data.ResetIn.Join(nvReset);
			Data.ResetTo.Join(0);
			
			// Check the number of downstream stages
			if (DownstreamStages.Count == 0)
				throw(new Exception("No downstream stages were defined for stage " + this.Name));

			// Link downstream stages into this stage
			if (DownstreamStages.Count == 1)
			{
				// "Hard link" stalls into this control, as only one is downstream, no need for ORs
				StageRegister oNextStage = DownstreamStages[0];
				// With one downstream stage its stall is joined directly, so no OR gate is needed.
				PipeSync.InputStall.Join(oNextStage.PipeSync.OutputStall);
				PipeSync.OutputDataReady.Join(oNextStage.PipeSync.InputDataReady);
			}
			else
			{
				// Create an OR gate to handle the number of downstream stages
				OrGate oOrStall = new OrGate(this, "or_stall", DownstreamStages.Count);
				PipeSync.InputStall.Join(oOrStall.OutputNodes);

				int iCount = 0;
				foreach (StageRegister oNextStage in DownstreamStages)
				{
					oOrStall.InputNodes[iCount] = oNextStage.PipeSync.OutputStall[0];
					iCount++;
					PipeSync.OutputDataReady.Join(oNextStage.PipeSync.InputDataReady);
				}
			}
		}
	} // class StageRegister
} // namespace RapidHDL.PipeLine

/*
 * Splits a wide pipeline word into a sequence of narrower words, each sent with a binary index of
 * its position. The constructor builds the input and output stages and buses. GenerateStructure
 * adds a state machine with one state per word, a mux that picks the current slice of the input
 * stage's data, and an encoder that turns the active one-hot address line into the index.
 * OffsetAddress only takes effect if it is set before GenerateStructure runs.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL
{
	/// <summary>
	/// Summary description for PipelineSerializer.
	/// </summary>
	public class PipelineSerializer:Component
	{
		public bool OffsetAddress = false;

		Dictionary<int, NodeVector>	dicAddresses;
		
		public PipelineBus InputBus;
		public PipelineBus OutputBus;
		public StateMachine oStateMachine;
		public PipelineStage oInputStage;

		PipelineStage oOutputStage;

		ClockComponent oClock;
		NodeVector nvReset;

		NodeVector nvAddress;

		int iSequenceLength;
		int iAddressWidth;
		int iOutputWidth;

		public PipelineSerializer(Component poParentComponent, string psName,
			ClockComponent poClock, NodeVector pnvReset,  int piInputWidth, int piOutputDataWidth):base(poParentComponent, psName)
		{
			InputBus = new PipelineBus(this, "input_bus", piInputWidth);
			oInputStage = new PipelineStage(this, "input_stage", poClock,
				pnvReset, piInputWidth);

			oInputStage.InputBus.Join(InputBus);
			
			nvReset = pnvReset;
			oClock = poClock;

			// Both widths are int, so the division truncates before 0.49 is added: widths 20 and 8
			// give 2, and 2.49 converts back to 2.
			iSequenceLength = Convert.ToInt32(piInputWidth / piOutputDataWidth + 0.49);

			iAddressWidth = Conversion.MinBitWidth(iSequenceLength);

			oOutputStage = new PipelineStage(this, "output_stage", poClock,
				pnvReset, piOutputDataWidth + iAddressWidth);

			OutputBus = new PipelineBus(this, "output_bus", oOutputStage.OutputBus.Data.Width);
			OutputBus.Join(oOutputStage.OutputBus);

			iOutputWidth = piOutputDataWidth;
		}

		public override void GenerateStructure()
		{
			oStateMachine = new StateMachine(this, "state_machine", oClock);

			oStateMachine.ResetIn.Join(nvReset);
			oStateMachine.AddState("state_reset");
			oStateMachine.SetDefaultState("state_reset");

			dicAddresses = new Dictionary<int, NodeVector>();

			Mux mData = new Mux(this, "data_mux", iOutputWidth, iSequenceLength);
			Encoder eSequenceAddress;

			if (OffsetAddress == false) 
				eSequenceAddress = new Encoder(this, "encode", iSequenceLength, iAddressWidth);
			else
			{
				// With OffsetAddress, the encoder gets one extra input at index 0, held at 0, and
				// word i drives input i+1, so the index sent out is i+1. The adder adds the two's
				// complement of 1, bringing the mux select back to i.
				eSequenceAddress = new Encoder(this, "encode", iSequenceLength+1, iAddressWidth);
				eSequenceAddress.InputNodes[0,0].Join(0);
			}
			
			if (OffsetAddress == false)
				mData.SelectNodes.Join(eSequenceAddress.OutputNodes);
			else
			{
				Adder aDec1 = new Adder(this, "dec", mData.SelectNodes.Width, mData.SelectNodes.Width, false);
				
				aDec1.InputNodesA.Join(eSequenceAddress.OutputNodes);
				aDec1.InputNodesB.Join(Operators.CONST(this,
					Conversion.TwosComplement(1, mData.SelectNodes.Width)));
				
				mData.SelectNodes.Join(aDec1.OutputNodes);
			}


			int iBitOffset = 0;

			for (int i = 0; i < iSequenceLength; i++)
			{
				NodeVector nvAddress = CreateNodeVector("addr_" + i.ToString(), 1);

				if (OffsetAddress == false)
					nvAddress.Join(eSequenceAddress.InputNodes[i, i]);
				else
					nvAddress.Join(eSequenceAddress.InputNodes[i+1, i+1]);
				
				dicAddresses.Add(i, nvAddress);

				// Word i takes input bits iBitOffset to iBitOffset+iOutputWidth-1, e.g. width 8
				// gives bits 0-7, 8-15 and so on.
				mData.InputNodes[i].ConnectSubset(oInputStage.OutputBus.Data, iBitOffset, iBitOffset+(iOutputWidth-1));
				iBitOffset += iOutputWidth;

				string sState = "state_" + i.ToString();

				oStateMachine.AddState(sState);

				int iBack = i - 1;
				string sBackState = "state_" + iBack.ToString();

				if (i == 0) 
				{
					// The sequence starts only when the input stage has data ready; otherwise
					// state_reset holds (set after the loop).
					oStateMachine.StateTransition("state_reset", oInputStage.OutputBus.DataReady, sState); // Jump
				}
				else
				{
					// Each later state is entered when the output stage is not stalling, and the
					// last state returns to state_reset the same way.
					oStateMachine.StateTransition(sBackState, !oOutputStage.InputBus.Stall, sState);

					if (i == iSequenceLength-1)
						oStateMachine.StateTransition(sState, !oOutputStage.InputBus.Stall, "state_reset");
				}

				// Every state holds while the output stage stalls, so no word is skipped.
				oStateMachine.StateTransition(sState, oOutputStage.InputBus.Stall, sState);

				// Word 0's address line is also high in state_reset, so the mux already presents
				// word 0 while idle.
				if (i > 0)
					nvAddress.Join(oStateMachine.StateCurrent(sState));
				else
					nvAddress.Join(oStateMachine.StateCurrent(sState) | oStateMachine.StateCurrent("state_reset"));
			}

			// The output word carries the data in its low bits and the encoded index above it.
			mData.OutputNodes.ConnectSubset(oOutputStage.InputBus.Data, 0, iOutputWidth-1);
			eSequenceAddress.OutputNodes.ConnectSubset(oOutputStage.InputBus.Data, iOutputWidth, iOutputWidth + iAddressWidth-1);

			oStateMachine.StateTransition("state_reset", !oInputStage.OutputBus.DataReady, "state_reset");

			oOutputStage.InputBus.DataReady.Join(!oStateMachine.StateCurrent("state_reset"));

			// The input stage is held unless one of two things is true. Either the machine is in
			// the last state with OutputBus.Stall low, or it is idle in state_reset with the
			// output stage not stalling and no input ready. So a new wide word is taken only as
			// the old one finishes.
			string sLastState = "state_" + (iSequenceLength-1).ToString();

			// Figure out the stalling conditions for the data bus here

			oInputStage.OutputBus.Stall.Join(Operators.AND(this,
				Operators.OR(this, !oStateMachine.StateCurrent(sLastState), OutputBus.Stall),
				Operators.OR(this, 
				!oStateMachine.StateCurrent("state_reset"), 
				oOutputStage.InputBus.Stall, 
				oStateMachine.StateCurrent("state_reset") & oInputStage.OutputBus.DataReady)));
		}
	}
}

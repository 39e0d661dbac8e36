/*
 * Builds the external bus port and wires every system signal source and view onto it. Data
 * arriving on DATA_I is caught by one enabled register per chunk of each source, clocked from
 * WRITE_I, and a decoder on WRITE_ADDR_I gives each chunk its own enable. Outgoing views are cut
 * into DATA_O-wide slices that feed a mux selected by READ_ADDR_I. Each source and view records
 * its chunk addresses in AddressLines, so the host side can find them.
 */
using System;
using System.Collections;

namespace RapidHDL
{
	public class ExternalSignalInterface : Component
	{
		public NodeVector ClockIn;
		public NodeVector ResetIn;
		public NodeVector StartIn;
		public NodeVector WriteIn;
		public NodeVector WriteAddressIn;
		public NodeVector ReadAddressIn;
		public NodeVector DataIn;
		public NodeVector DataOut;

		public ClockSink WriteClock;		

		bool bStartIn = false;

		public ExternalSignalInterface(Component poParentComponent, string psName, int piWriteAddressWidth, int piReadAddressWidth, 
			int piInputWidth, int piOutputWidth) : base(poParentComponent, psName)
		{
			this.StartIn = this.CreateNodeVector ("START_I", 1);
			this.ClockIn = this.CreateNodeVector ("CLK_I", 1);
			this.ResetIn = this.CreateNodeVector ("RESET_I", 1);
			this.WriteIn = this.CreateNodeVector ("WRITE_I", 1);
			this.WriteAddressIn = this.CreateNodeVector ("WRITE_ADDR_I", piWriteAddressWidth);
			this.ReadAddressIn = this.CreateNodeVector ("READ_ADDR_I", piReadAddressWidth);
			this.DataIn = this.CreateNodeVector ("DATA_I", piInputWidth);
			this.DataOut = this.CreateNodeVector ("DATA_O", piOutputWidth);
		}

		public override void GenerateStructure ()
		{
			this.WriteClock = new ClockSink(this, "write_buff_in");
			this.WriteClock.ClockIn.Connection = this.WriteIn;

			ArrayList oEnables = new ArrayList();

			// When a main clock exists, it runs from CLK_I.
			if (this.RapidHardware.Structure.TopLevelComponent.MainClock != null) {
				this.RapidHardware.Structure.TopLevelComponent.MainClock.ClockIn.Connection = this.ClockIn;
			}

			foreach(SignalSource oSignalSource in RapidHardware.SystemInterface.SignalSources.Values)
			{
				//Special case for MAIN
				switch (oSignalSource.Name.ToUpper())
				{
					// MAIN_CLOCK and MAIN_START go straight to their own ports. The continue moves
					// on to the next source in the foreach, so these two get no register and no
					// write address.
					case "MAIN_CLOCK":
					{
						oSignalSource.DataOut.Connection = this.ClockIn;
					} continue;
					case "MAIN_START":
					{
						oSignalSource.DataOut.Connection = this.StartIn;
						bStartIn = true;
					} continue;
				}

				int iBitsLeft = oSignalSource.Width;
				int iHigherBit = -1;
				int iLowerBit = -1;

				int iCount = DataIn.Nodes.Count;
				int iExtCurr = 0;

				// Splits the source into chunks no wider than DATA_I, low bits first. For width 20
				// and a DATA_I width of 8: bits 0-7 leave 12, bits 8-15 leave 4, and bits 16-19
				// leave 0. The first check sets iBitsLeft to zero, so the second check cannot also
				// fire.
				while (iBitsLeft > 0)
				{
					NodeVector oEnableVector = new NodeVector(this, "sel_" + oSignalSource.Name + "_" + oEnables.Count.ToString(), 1);
					oEnables.Add(oEnableVector);

					// The write address is the index of this enable, which is also the decoder
					// output it is joined to below.
					oSignalSource.AddressLines.Add(oEnables.Count - 1);

					iLowerBit = iHigherBit + 1;
					iHigherBit = iLowerBit + iBitsLeft - 1;

					if (iBitsLeft <= iCount)
					{
						iBitsLeft = 0;
					}

					if (iBitsLeft > iCount)
					{
						iHigherBit = iLowerBit + iCount - 1;
						iBitsLeft -= iCount;
					}

					iExtCurr++;
					RegisterComponent oSignalSourceReg = new RegisterComponent(this, "in_reg_" + oSignalSource.Name + "_" + iExtCurr.ToString(),
						this.WriteClock, iHigherBit - iLowerBit + 1, true, true);

					NodeVector nvSlice = new NodeVector(this, oSignalSource.Name + "_" + iExtCurr.ToString() + "_o", iHigherBit - iLowerBit + 1);
					// Every chunk register loads from the low end of DATA_I; only its enable tells
					// the chunks apart.
					oSignalSourceReg.InputNodes.ConnectSubset (this.DataIn, 0, nvSlice.Nodes.Count);
					oSignalSourceReg.OutputNodes.ConnectSubset(nvSlice, 0, nvSlice.Nodes.Count);
					oSignalSourceReg.EnableNodes.Connection = oEnableVector;

					nvSlice.ConnectSubset(oSignalSource.DataOut, iLowerBit, iHigherBit);
					oSignalSource.InterfaceNodeVectors.Add(oSignalSource.InterfaceNodeVectors.Count, nvSlice);
				}
			}

			// Without a MAIN_START source, START_I is tied to a sink so that it is not left open.
			if (!bStartIn) 
			{
				this.CreateNodeVector("start_sink", 1, NodeFlowType.Sink).Connection = this.StartIn;
			}

			Decoder oDecoder = new Decoder (this, "addr_decode", Conversion.MinBitWidth(oEnables.Count), oEnables.Count);
				oDecoder.InputNodes.Connection = this.WriteAddressIn;

			for (int iIndex = 0; iIndex < oEnables.Count; iIndex++)
			{
				NodeVector oEnableVector = (NodeVector)oEnables[iIndex];
				oDecoder.OutputNodes[iIndex].Net.Connect(oEnableVector[0].Net);
			}

			int iTotalWidth = 0;

			foreach(SignalView oSignalViewOut in RapidHardware.SystemInterface.SignalViews.Values)
			{
				if (oSignalViewOut.Name == "HELLO")
					Console.WriteLine("Debug");

				// Counts mux inputs as the rounded-up number of DATA_O-wide slices per view. Width
				// 20 over 8 gives 2.5 + 0.99999999, truncated to 3; width 16 gives exactly 2. This
				// count has to match the slices made by the next loop.
				iTotalWidth += (int)(((double)oSignalViewOut.Width / DataOut.Nodes.Count) + 0.99999999);
			}

			Mux oMux = new Mux(this, "out_mux", DataOut.Nodes.Count, iTotalWidth);
			oMux.SelectNodes.Connection = this.ReadAddressIn;
			oMux.OutputNodes.Connection = this.DataOut;

			int iCurrIndex = 0;

			foreach(SignalView oSignalViewOut in RapidHardware.SystemInterface.SignalViews.Values)
			{				
				int iBitsLeft = oSignalViewOut.Width;
				int iHigherBit = -1;
				int iLowerBit = -1;
				int iCount = DataOut.Nodes.Count;

				if (oSignalViewOut.Name == "HELLO")
					Console.WriteLine("Debug");

				while (iBitsLeft > 0)
				{
					iLowerBit = iHigherBit + 1;
					iHigherBit = iLowerBit + iBitsLeft - 1;

					if (iBitsLeft <= iCount)
					{
						iBitsLeft = 0;
					}

					if (iBitsLeft > iCount)
					{
						iHigherBit = iLowerBit + iCount - 1;
						iBitsLeft -= iCount;
					}

					// Uses the same chunking as for sources. The mux input index is the read
					// address stored for this slice.
					oMux.InputNodes[iCurrIndex].ConnectSubset(oSignalViewOut.DataView, iLowerBit, iHigherBit);

					if (oSignalViewOut.Name != ".TEST_BUS_READ_I")
					{
						Utility.SourceExtraBits(this, oMux.InputNodes[iCurrIndex], NodeState.Undefined); //echo mux bits too
					}

					oSignalViewOut.AddressLines.Add(iCurrIndex);
					
					iCurrIndex ++;
				}
			}

			//let's not have open ends
			Utility.SinkExtraBits (this, DataIn);
			Utility.SinkExtraBits (this, ReadAddressIn);
			Utility.SinkExtraBits (this, WriteAddressIn);

			// With UseReset off, RESET_I also gets a sink here.
			if (!RapidHardware.Settings.UseReset) 
			{
				Utility.SinkExtraBits (this, ResetIn);
			}
		}
	}
}

using System;
using System.Collections.Generic;

namespace RapidHDL
{
	/// <summary>
	/// A block of entries to be sent to the FPGA.
	/// </summary>
	public class FPGABlock
	{
		public void Reset()
		{
			dicEntries.Clear();
		}

		public void AddEntry(int piAddress, int piRoute, UInt32 piData, bool pbWriteBit)
		{
			FPGAEntry oEntry = new FPGAEntry();
			oEntry.Address = piAddress;
			oEntry.Route = piRoute;
			oEntry.Data = piData;
			oEntry.WriteBit = pbWriteBit;
			// Keys are insertion order, 0 to n-1, which Split walks to keep entry order.
			dicEntries.Add(dicEntries.Count, oEntry);
		}

		public void Submit(int piValue)
		{
			// Each of these writes to address 1 with a fixed route. A negative int is cast
			// unchecked, so -1 becomes 0xFFFFFFFF.
			AddEntry(1, 1, (UInt32)piValue, true);
		}

		public void LoadA(int piValue)
		{
			AddEntry(1, 2, (UInt32)piValue, true);
		}

		public void LoadB(int piValue)
		{
			AddEntry(1, 3, (UInt32)piValue, true);
		}

		public void WriteProgRAM(int piAddress)
		{
			AddEntry(1, 60, (UInt32)piAddress, true);
		}
		
		/// <summary>
		/// This function splits a Command Dictionary into one or more
		/// command dictionaries, each of which can be sent in a
		/// single PCI-Express transaction.
		/// </summary>
		public Dictionary<int, Dictionary<int, FPGAEntry>> Split()
		{
			// Create a list of Command Dictionaries
			Dictionary<int, Dictionary<int, FPGAEntry>> dicSplit =
				new Dictionary<int, Dictionary<int, FPGAEntry>>();

			Dictionary<int, FPGAEntry> dicCmdBlock = new Dictionary<int,FPGAEntry>();
			foreach (int iKey in dicEntries.Keys)
			{
				// Each block holds at most two entries, re-keyed from 0. Five entries give blocks
				// of 2, 2 and 1; no entries give an empty result.
				if (dicCmdBlock.Count == 2)
				{
					dicSplit.Add(dicSplit.Count, dicCmdBlock);
					dicCmdBlock = new Dictionary<int, FPGAEntry>();
				}
				dicCmdBlock.Add(dicCmdBlock.Count, dicEntries[iKey]);
			}
			if (dicCmdBlock.Count > 0)
				dicSplit.Add(dicSplit.Count, dicCmdBlock);
			return dicSplit;
		}
		Dictionary<int, FPGAEntry> dicEntries = new Dictionary<int, FPGAEntry>();
	}
}

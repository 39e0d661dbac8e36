/*
 * Tracks a batch of memory reads and writes, keyed by address, until each one is answered.
 * RequestMemory or WriteMemory queues entries, and ToPacketBlock packs them into command packets
 * tagged with a request slot. CheckForMemoryUpdates matches slot replies back to entries, counting
 * OpenRequests down until IsReady. Retry re-arms the same entries to be sent again, and Reset
 * empties the block.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL
{
    public class MemoryBlock
    {
        /// <summary>
        /// Raised by one for each queued request and lowered for each accepted reply.
        /// </summary>
        int iOpenRequests = 0;
        bool bInvalidated = false;
        string sLastError = "";
        public Dictionary<int, MemoryEntry> MemoryList = new Dictionary<int, MemoryEntry>();

        public int OpenRequests
        {
            get
            {
                return iOpenRequests;
            }
        }

        public void Reset()
        {
            MemoryList.Clear();
            iOpenRequests = 0;
            bInvalidated = false;
            sLastError = "";
        }

        /// <summary>
        /// Dictionary.Add throws on an address already present, so each address can be queued only
        /// once until Reset.
        /// </summary>
        public void RequestMemory(int piAddress)
        {
            iOpenRequests++;

            MemoryEntry oEntry = new MemoryEntry(piAddress);
            MemoryList.Add(piAddress, oEntry);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an address never queued; a read's value means something
        /// only once its entry is ready.
        /// </summary>
        public UInt32 ReturnMemory(int piAddress)
        {
            MemoryEntry oEntry = MemoryList[piAddress];
            return oEntry.Data;
        }

        public void WriteMemory(int piAddress, UInt32 piData)
        {
            iOpenRequests++;
            MemoryEntry oEntry = new MemoryEntry(piAddress, piData);
            MemoryList.Add(piAddress, oEntry);
        }

        public void ToPacketBlock(ref RequestSlots poSlots, ref PacketBlock poPacketBlock)
        {
            poPacketBlock.Reset();

            UInt32 iPacket = 0;
            UInt32 iData = 0;
            UInt32 iID = 0;
            UInt32 iAddress = 0;
            UInt32 iBits = 0;

            // * Add All Memory Requests To the Packet Block

            foreach (MemoryEntry oEntry in MemoryList.Values)
            {
              // * Select The Appropriate Slot For The Request

                iID = (UInt32)((poSlots.RequestSlot(oEntry.Address) << 24) & 0x3F000000);
                // Packet layout: bits 31-30 hold the command, bits 29-24 the slot number masked to
                // 6 bits, and bits 23-0 the address masked to 24 bits. A write to address 0x123 in
                // slot 5 gives 0xC0000000 | 0x05000000 | 0x123 = 0xC5000123.
                iAddress = (UInt32)(oEntry.Address & 0xFFFFFF);

                // * Determine The Command For The Memory Manager, 1 is a read, 3 is a write (bit 30 sends the request to memory, bit 31 makes it a write)

                if( oEntry.WriteRequest )
                {
                    iBits = 0xC0000000;
                }
                else
                {
                    iBits = 0x40000000;
                }

                // * Merge Address and ID together in Packet

                iPacket = iBits | iID | iAddress;

                // * Write The Data For a Write Request

                iData = oEntry.Data;

                // * Add The Final Packet to the End Of the Block
                
                poPacketBlock.AddPacket( iPacket, iData );
            }
        }

        /// <summary>
        /// Keeps every entry but marks each one unanswered and resets the count to all of them, so
        /// the whole block must be answered again.
        /// </summary>
        public void Retry()
        {
            foreach (MemoryEntry oEntry in MemoryList.Values)
            {
                oEntry.IsReady = false;
            }

            iOpenRequests = MemoryList.Count;

            bInvalidated = false;
            sLastError = "";
        }
        
        /// <summary>
        /// Each updated slot's ID is taken as an address, and updates for addresses not in the
        /// block are ignored. A reply for an entry that is already ready sets Invalidated and skips
        /// the remaining updates. A write reply must echo the written data; otherwise an error is
        /// recorded and processing stops with the entry still open. A read reply stores its data.
        /// Each accepted reply closes its entry and lowers the open count.
        /// </summary>
        public void CheckForMemoryUpdates(ref RequestSlots poSlots, ref int[] paUpdatedSlots, int piUpdateCount)
        {
            if (iOpenRequests > 0)
            {
                for (int iCount = 0; iCount < piUpdateCount; iCount++)
                {
                    int iSlot = paUpdatedSlots[iCount];
                    int iAddress = poSlots.Slots[iSlot].ID;

                    if (MemoryList.ContainsKey( iAddress ) )
                    {
                        MemoryEntry oEntry = MemoryList[iAddress];

                        if( oEntry.IsReady )
                        {
                            bInvalidated = true;
                            sLastError = "Data Received Twice for " + iAddress.ToString();
                            return;
                        }

                        if( oEntry.WriteRequest )
                        {
                            if( (int)oEntry.Data != poSlots.Slots[iSlot].Data )
                            {
                                sLastError = "Invalid Data Written for " + iAddress.ToString();
                                return;
                            }
                        }
                        else
                        {
                            oEntry.Data = (uint)poSlots.Slots[iSlot].Data;
                            oEntry.IsReady = true; ;
                        }

                        iOpenRequests--;
                        oEntry.IsReady = true;
                    }

                }
            }
        }

        public bool IsReady
        {
            get
            {
                // An empty block, with no requests, is ready at once.
                return iOpenRequests <= 0;
            }
        }

        /// <summary>
        /// One line per entry, "address = data", with a trailing " -" on entries still waiting.
        /// </summary>
        public string DebugDisplay()
        {
            string sReturn = "";

            foreach( MemoryEntry oEntry in MemoryList.Values )
            {
                sReturn += oEntry.Address.ToString() + " = " + oEntry.Data.ToString();

                if (!oEntry.IsReady) sReturn += " -";
                    sReturn += "\n";
            }

            return sReturn;
        }

        /// <summary>
        /// Set only by a duplicate reply; Reset and Retry clear it.
        /// </summary>
        public bool Invalidated
        {
            get
            {
                return bInvalidated;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using PicoInterface;

namespace RapidHDL
{
    /// <summary>
    /// This class is charged to process memory write and memory read packets
    /// </summary>
    public static class IOInterface
    {
        public const int OUTPUT_BLOCK_WORDS_MAX = 4; // maximum number of packets in one MemoryBlock object's packet-block
        public const int INPUT_BLOCK_WORDS_MAX = 4; // maximum number of packets in one MemoryBlock object's packet-block
        private const int REQUEST_SLOT_SIZE = 16; // number of memory requests that can be satisfied simultaneously 
        private const int INPUT_BUFFER_LEN = 24; // number of bytes READ at a time from FPGA
        private const int OUTPUT_BUFFER_LEN = 26; // number of bytes written at time to FPGA
        /// <summary>
        /// Cached copy of the chip status, refreshed only by GetStatus. OutputFull reads bit 1 and
        /// InputEmpty reads bit 0, so call GetStatus before testing either.
        /// </summary>
        private static int iStatusReg = 0; // last status register read

        private static RequestSlots RequestSlots = new RequestSlots(REQUEST_SLOT_SIZE);
        /// <summary>
        /// Holds the slot numbers fulfilled during one ProcessInputPacketBlock pass. Only the first
        /// uRequestSlotsUpdated entries of that pass mean anything.
        /// </summary>
        private static int[] iaUpdateSlots = new int[REQUEST_SLOT_SIZE];
        private static UInt16[] uaInputBuffer = new UInt16[INPUT_BUFFER_LEN + 2]; // room for the two words of an incomplete packet kept from the previous read
        /// <summary>
        /// Each raw read lands here first and is then copied into uaInputBuffer, which FromArray
        /// consumes.
        /// </summary>
        private static UInt16[] uaTempInputBuffer = new UInt16[INPUT_BUFFER_LEN];
        private static UInt16[] uaOutputBuffer = new UInt16[OUTPUT_BUFFER_LEN];
        private static int iInputBufferIdx = 0;
        private static int iOutputBufferIdx = 0;
        private static PacketBlock oInputPackets = new PacketBlock(12); // create one full extra packet incase we get partial packet from pervious read
        private static PacketBlock oNonMemoryPackets = new PacketBlock(12);
        private static PacketBlock oOutputPackets = new PacketBlock(OUTPUT_BUFFER_LEN);
        /// <summary>
        /// Blocks whose request packets went out but are not yet ready. ProcessInputPacketBlock
        /// drops them once they are ready, and PostMemory drops them when it gives up.
        /// </summary>
        private static List<MemoryBlock> MemoryBlocksNotReady = new List<MemoryBlock>();

        public delegate void PacketBlockHandler(PacketBlock poPacketBlock); // call back def when non-memory io occurs
        private static PacketBlockHandler oPacketBlockHandlers;
        public static event PacketBlockHandler PacketBlockReceived
        {
            // Synchronized on a static accessor locks the type, so concurrent add and remove calls
            // run one at a time.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { oPacketBlockHandlers += value; }    // register a listener
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { oPacketBlockHandlers -= value; }
        }
        public static PacketBlock PacketsIn
        {
            get { return oNonMemoryPackets; }
        }

        /// <summary>
        /// Converts given Memory objects to packets that should be sent to the chip. IO sent back (from arrays or the response of the chip) are processed at function PostMemory. The process is as follows: 1) InputTransaction is called, completing prior transactions, receiving requested information if there any requests have been satisfied any and generates PacketBlocks from any memory objects waiting hardware completion. 2) Creates PacketBlocks (randomly ordered list of packets) for each memory block sent, opening a slot in the RequestSlot manager to track the packet numbers (and class building the packets). 3) Send memory created packets to be sent. Some packets may not be sent (putting the memory block back in waiting for write state) or sent to their next stage. 4) OutputTransaction is called to send packets to the chip. 
        /// </summary>
        /// <param name="poMemoryBlock">Memory object to read or write from fpga</param>
        /// <returns></returns>
        public static bool PostMemory(ref MemoryBlock poMemoryBlock)
        {
            // Returns true only when the block is ready and not invalidated. A false result leaves
            // the block off MemoryBlocksNotReady.
            int i;

            // loop retry if InputTransaction fails on the response from FPGA
            const int RETRYLIMIT = 1;
            // With RETRYLIMIT at 1 the loop runs once: one send, one wait for responses, then give
            // up.
            for (i = 0; i < RETRYLIMIT; i++)
            {
                PostMemoryAsync(ref poMemoryBlock);
                if (!poMemoryBlock.Invalidated && poMemoryBlock.IsReady)
                    return true; // successful already...

                // otherwise wait for response packets from hardware
                if (!poMemoryBlock.Invalidated)
                    InputTransaction(0);

                if (!poMemoryBlock.Invalidated && poMemoryBlock.IsReady)
                    return true; // successful after response...

                // if not successful after given number of retries, reset and start over...
                if (MemoryBlocksNotReady.Contains(poMemoryBlock))
                    MemoryBlocksNotReady.Remove(poMemoryBlock);

                // The block was just taken off MemoryBlocksNotReady, so responses that arrive
                // later no longer update it.
                if (i + 1 < RETRYLIMIT) // never true
                    poMemoryBlock.Retry();
            }
            return false; // failed of async retry limit is reached
        }
        /// <summary>
        /// Order matters here. Pending input is handled first so earlier responses are applied
        /// before new packets are built, and input is read again after sending to catch the
        /// replies. A false result can only come from OutputTransaction, since InputTransaction(0)
        /// returns true on every path.
        /// </summary>
        private static bool PostMemoryAsync(ref MemoryBlock poMemoryBlock)
        {
            // update state of available handback memory packets, and call functions of already satisfied requests
            if (!InputTransaction(0))
                return false;

            // The shared RequestSlots is passed in so responses can later be matched back by slot
            // number.
            poMemoryBlock.ToPacketBlock(ref RequestSlots, ref oOutputPackets); // creates packets as an attribute of the MemoryBlock object
            // oOutputPackets are now pointed to from within the memory block object


            // fill buffer of request packets, up to limit
            ProcessOutputPacketBlock(ref oOutputPackets);


            // it is possible that not all packets were sent, and so a block of packets is waiting for transmission, but packets all other packets have been sent
            if(!poMemoryBlock.IsReady)
                MemoryBlocksNotReady.Add(poMemoryBlock);

            // Attempt to sent new request packets to hardware
            if(!OutputTransaction()) return false;

            // check output packets are processed in this transaction, since they are in response to these packets.
            if (!InputTransaction(0))
                return false;

            // check if memory blocks are complete
            return true; // expect it to be completed by function call end, even if it falied to send reqeust packets, since input transaction should update it.
        }

        /// <summary>
        /// Writes the packets in the output buffer to the chip.
        /// </summary>
        public static bool OutputTransaction()
        {
            // OutputFull reads only the cached register, so the status is refreshed first. When
            // the output is full, the buffer and its index are kept so a later call can still send
            // them.
            GetStatus();
            if (OutputFull)
                return false;

            if (iOutputBufferIdx == 0)
                return true; // nothing to output.

            
            // A null RemotePicoIO selects the local PicoIO driver. Otherwise the words are packed
            // into a string for the remote service.
            if (RemotePicoIO == null)
            {
                global::PicoInterface.PicoIO.WriteArray(uaOutputBuffer, iOutputBufferIdx);
            }
            else
            {
                String s = ArrayString.UShortArrayToString(uaOutputBuffer, iOutputBufferIdx);
                RemotePicoIO.WriteArray(s);
            }
            // The index is cleared only after a write, so the same words are not sent twice.
            iOutputBufferIdx = 0;

            return true;
        }
        /// <summary>
        /// Replaces the output buffer from index 0 rather than appending, so words not yet sent by
        /// OutputTransaction are overwritten. A block of more than OUTPUT_BUFFER_LEN words throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static bool ProcessOutputPacketBlock(ref PacketBlock poPacketBlock)
        {
            // add to existing OutputBuffer index so as to only process the whole buffer in one action
            UInt16[] uaOut = poPacketBlock.ToArray();
            iOutputBufferIdx = 0;
            for (int i = 0; i < uaOut.Length; i++)
            {
                uaOutputBuffer[iOutputBufferIdx] = uaOut[i];
                iOutputBufferIdx++;
            }
            return true;
        }

        /// <summary>
        /// Transfers received data from chip into either the WaitingForHandbackBuffer (returns true) if handback_writeIndex is not 0, or ProcessInputPacketBlock which separates them into memory packets and non-memory packets (returns false)
        /// </summary>
        /// <returns>true if there is some data waiting to handed back (in WaitingForHandbackBuffer)</returns>
        public static bool InputTransaction(int piRecursionDepth)
        {
            // Returns true when the chip reports nothing to read. True therefore means no read
            // failed, not that data arrived.
            GetStatus();
            if (InputEmpty)
                return true; // nothing to read...

            // >>> read received data >>> 
            if (RemotePicoIO == null)
            {
                // Always reads a full INPUT_BUFFER_LEN words, whatever the status reports beyond
                // not empty.
                global::PicoInterface.PicoIO.ReadArray(uaTempInputBuffer, INPUT_BUFFER_LEN);
            }
            else
            {
                // read from remote Pico UShort is transmitted as char * 2 for proper None Unicode - ANSI translation (since UShorts are counted as Unicode and otherwise get increased to 8 bytes
                String s = RemotePicoIO.ReadArray(INPUT_BUFFER_LEN);
                // Assumes the decoded array holds at least INPUT_BUFFER_LEN words. A shorter reply
                // throws IndexOutOfRangeException.
                UInt16[] ua = ArrayString.StringArrayToUShort(s);
                for (int i = 0; i < INPUT_BUFFER_LEN; i++)  
                    uaTempInputBuffer[i] = ua[i];
            }

            // fill input buffer to see if we have a packet ouput that needs processing. (PacketBlock.FromArray only takes multiples of packet's words at a time (6 currently))
            for (int i = 0; i < INPUT_BUFFER_LEN; i++)
            {
                // iInputBufferIdx starts past the words of an incomplete packet kept from the
                // previous read, so the new words complete it.
                uaInputBuffer[iInputBufferIdx] = uaTempInputBuffer[i];
                iInputBufferIdx++;
            }

            // chop up input buffer into packets (removed from front of buffer), returns 0 if all packets are processed, otherwise incomplete packet at start of buffer is left for next time (need another 16-bit word of data to compleat the packet)
            int iPacketsRemainingInBuffer = oInputPackets.FromArray(ref uaInputBuffer, iInputBufferIdx);

            if (iPacketsRemainingInBuffer >= 0)
            {
                // make remainder of input buffer into next buffer with enough space to flood fill to sturcture to contain a full packet next time (in fpga order, oldest words are at the start of the buffer)
                int iBufferLength = iInputBufferIdx;
                iInputBufferIdx = 0; // reset buffer filling to start
                
                // fill from some index to the end of buffer with remaining values in buffer to the front of the input buffer
                for (int i = iPacketsRemainingInBuffer; i < iBufferLength; i++)
                {
                    if ((uaInputBuffer[i] & 0xC000) == 0)
                        continue; // words tagged 0 hold nothing, so only the incomplete packet's own words (at most two) are kept
                    else
                        uaInputBuffer[iInputBufferIdx] = uaInputBuffer[i];

                    iInputBufferIdx++;
                }
            }
            // Otherwise the next read fills uaInputBuffer from its start.
            else
                iInputBufferIdx = 0;

            // >>> update output memory statuses where needed >>> 
            // - must happen before output transaction occurs since output transaction may have to be re-invoked (and some out packets could get lost in the second buffer write)

            // process the packets in internal buffer (but don't empty the output packets!!!)
            ProcessInputPacketBlock(oInputPackets);


            // Status is read again after processing. If more words are waiting, one more read is
            // made below.
            GetStatus(); // update input buffer state
            bool bEmptyAfterProccessing = InputEmpty;
            // Top-level calls pass 0, so one call reads at most three times, at depths 0, 1 and 2.
            // The depth-2 false is ignored by its caller, so InputTransaction(0) always returns
            // true.
            if (piRecursionDepth > 1)
                return false; // second loop now means limit is reached so abort

            if (bEmptyAfterProccessing == true)
                return true; // nothing to read...

            // attempt a second read of the buffer, since some data might have just been read
            InputTransaction(piRecursionDepth + 1);

            return true;
        }
        private static void ProcessInputPacketBlock(PacketBlock poPacketBlock)
        {
            Packet packet;
            int uRequestSlotsUpdated = 0;
            for (int i = 0; i < poPacketBlock.PacketCount; i++)
            {
                packet = poPacketBlock.Packets[i];
                // Packets not routed to BOTH go to the non-memory collection, tagged with the
                // route shifted right by 2.
                if (!packet.CompareRoute(ROUTE.BOTH)) // packet is to memory echo
                {
                    UInt32 RequestTag = packet.Route >> 2;
                    oNonMemoryPackets.AddPacket(RequestTag, packet.Data);
                    continue;
                }

                // The slot number is route bits 2 to 7, range 0 to 63. For example, route 0x2B
                // gives 0x28 >> 2 = 10.
                int iRequestSlotValue = ((int)packet.Route & 0x00FC) >> 2;
                // FulfillSlot rejects unknown or already fulfilled slots, so a duplicate response
                // is not recorded twice.
                if (!(RequestSlots.FulfillSlot(iRequestSlotValue, (int)packet.Data)))
                {
                    continue; // invalid packet, is has no corosponding meaningful request, or already fulfilled this tag value...
                }

                // otherwise valid packet for processing
                iaUpdateSlots[uRequestSlotsUpdated] = iRequestSlotValue;
                uRequestSlotsUpdated++;

                // had a memory based response... need to check all non-fulfilled requests to see if their corrosponding request is met now
                // slot system allows us to just check the newly met requests for each slot that was updated rather than searching all packets
            }

            // No response matched a request, so no waiting block needs rescanning.
            if (uRequestSlotsUpdated == 0)
                return; // no packets met existing requests, so return

            // iterate in opposite order so that we can remove items without effecting the index of the next item down
            for (int i = MemoryBlocksNotReady.Count - 1; i >= 0; i--)
            {
                MemoryBlock oBlock = MemoryBlocksNotReady[i];
                // Each block checks only the slots updated in this pass instead of every packet.
                oBlock.CheckForMemoryUpdates(ref RequestSlots, ref iaUpdateSlots, uRequestSlotsUpdated);
                if (oBlock.IsReady)
                    MemoryBlocksNotReady.RemoveAt(i);
            }
        }

        /// <summary>
        /// Status reads, data reads and writes all follow the same RemotePicoIO choice, so set it
        /// before any transfer.
        /// </summary>
        private static void GetStatus()
        {
            if (RemotePicoIO == null)
                iStatusReg = global::PicoInterface.PicoIO.ReadIOStatusReg();
            else
                iStatusReg = RemotePicoIO.ReadIOStatusReg();
        }
        public static bool OutputFull
        {
            get { return (iStatusReg & 0x02) != 0; }
        }
        public static bool InputEmpty
        {
            get { return (iStatusReg & 0x01) != 0; }
        }
        public static void CheckFPGA()
        {
            InputTransaction(0);
        }

        /// <summary>
        /// Sends the entries of an FPGA block to the chip, one split group per transaction
        /// </summary>
        public static bool PostFPGA(FPGABlock poFPGABlock)
        {
            // An empty split sends nothing and reports success.
            Dictionary<int, Dictionary<int, FPGAEntry>> dicGroups = poFPGABlock.Split();
            if (dicGroups.Count == 0)
                return true;

            foreach (int iGroup in dicGroups.Keys)
            {
                // Each group starts from an empty packet block, and pending input is handled
                // before it is built.
                oOutputPackets.Reset();
                if (!InputTransaction(0))
                    return false;

                Dictionary<int, FPGAEntry> dicEntries = dicGroups[iGroup];
                foreach (int iEntry in dicEntries.Keys)
                {
                    FPGAEntry oEntry = dicEntries[iEntry];
                    // Header layout: bit 31 is the write flag, bits 24 to 29 the route, bits 0 to
                    // 23 the address, and bit 30 is always 0. Route 5, address 0x1234 with write
                    // gives 0x85001234. A route above 63 keeps only its low 6 bits.
                    UInt32 uWrite = 0x80000000;
                    UInt32 uRoute = (UInt32)(oEntry.Route << 24 & 0x3F000000);
                    UInt32 uAddress = (UInt32)(oEntry.Address & 0x00FFFFFF);
                    if (!oEntry.WriteBit)
                        uWrite = 0;
                    UInt32 uHeader = uWrite | uRoute | uAddress;
                    oOutputPackets.AddPacket(uHeader, oEntry.Data);
                }

                ProcessOutputPacketBlock(ref oOutputPackets);
                // A full output keeps its buffer, so the second call sends the same words after a
                // fresh status read. Groups already sent stay sent when a later group fails.
                if (!OutputTransaction()) // retry once
                    if (!OutputTransaction())
                        return false;

                // Cleared before reading responses so the next group does not carry these entries.
                oOutputPackets.Reset();
                if (!InputTransaction(0))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Null means the local PicoIO driver is used. Any other value sends every status read,
        /// data read and write through that service.
        /// </summary>
        public static PicoIOSvc RemotePicoIO = null;
    }
}

/*
 * Packs routed 32-bit data values into a stream of 16-bit words and back. A PacketBlock holds a
 * fixed array of reusable Packet objects, filled up to PacketCount. AddPacket and FromArray write
 * into it, ToArray encodes the filled part, and Reset rewinds the count without clearing the
 * objects. Slot is a plain record of four fields.
 */
using System;

namespace RapidHDL
{
    #region slotClass
    public class Slot
    {
        public Boolean Ordered;
        public Boolean Fulfilled;
        public int ID;
        public int Data;

        public Slot() { }
    }
    #endregion

    public class PacketBlock
    {
        public Packet[] Packets;
        private int iIndex;

        /// <summary>
        /// Every element must already hold a Packet object before AddPacket runs, because AddPacket
        /// writes into fields instead of storing new objects.
        /// </summary>
        public void InitPackets()
        {
            for (int i = 0; i < Packets.Length; i++)
            {
                Packets[i] = new Packet();
            }
        }

        public PacketBlock(int piLength)
        {
            Packets = new Packet[piLength];
            InitPackets();
            iIndex = 0;
        }

        public PacketBlock()
        {
            Packets = new Packet[128];
            InitPackets();
            iIndex = 0;
        }

        public void Reset()
        {
            iIndex = 0;
        }

        /// <summary>
        /// Adding past the array length (128 for the default constructor) throws
        /// IndexOutOfRangeException; Reset lets the slots be reused.
        /// </summary>
        public void AddPacket(uint piRoute, uint piData)
        {
            Packets[iIndex].Route = piRoute;
            Packets[iIndex].Data = piData;
            iIndex++;
        }

        public int PacketCount
        {
            get { return iIndex; }
        }

        public ushort[] ToArray()
        {
            // Each packet takes four words, so 3 packets give 12. The words are Data's pair from
            // UIntToShorts with lHigh first, then Route's pair in the same order.
            ushort[] laStream = new ushort[iIndex * 4];
            ushort lLow = 0;
            ushort lHigh = 0;
            int i;

            int liOffset = 0;
            for (i = 0; i < iIndex; i++)
            {
                Packet loPacket = Packets[i];
                Conversion.UIntToShorts(loPacket.Data, ref lLow, ref lHigh);
                laStream[liOffset] = lHigh;
                laStream[liOffset + 1] = lLow;
                Conversion.UIntToShorts(loPacket.Route, ref lLow, ref lHigh);
                laStream[liOffset + 2] = lHigh;
                laStream[liOffset + 3] = lLow;
                liOffset = liOffset + 4;
            }
            return laStream;
        }
        // Decodes the packets in the stream; returns the index of a trailing
        // incomplete packet, or -1 if the stream ends on a complete packet
        public int FromArray(ref ushort[] paStream, int piLength)
        {
            int MODE_NONE = 0;
            int lPacketID_Data=0;
            int i;
            int lDataLowIndex = 0;
            int lDataHighIndex = 0;
            uint uiData = 0;
            uint uiRoute = 0;
            int liOffset = 0;

            lPacketID_Data = -1;
            Reset();
            for (i = 0; i < piLength; i++)
            {
                // The top two bits of each word are its packet id; words with id 0 are skipped
                // without resetting the packet in progress.
                lPacketID_Data = PacketId(paStream[i]);
                if (lPacketID_Data == MODE_NONE) continue;

                // A data-low word out of turn starts a new packet instead of being dropped.
                if (lPacketID_Data != (liOffset + 1) && lPacketID_Data != (int)Conversion.PacketIdTypes.DataLow)
                {
                    liOffset = MODE_NONE;
                    continue;
                }

                if (lPacketID_Data == (int)Conversion.PacketIdTypes.Data)
                {
                    UInt16 iWD0 = paStream[lDataLowIndex];
                    UInt16 iWD1 = paStream[lDataHighIndex];
                    UInt16 iWD2 = paStream[i];

                    // The lower 14 bits of the stored data-low and data-high words supply Data
                    // bits 0-13 and 14-27, and the low 4 bits of this word supply bits 28-31.
                    uiData = ((uint)(iWD2 & 15)) << 28 | ((uint)(iWD1 & 16383)) << 14 | ((uint)iWD0 & 16383);
                    // The mask keeps bits 4-13 of this word, so after the shift the route runs
                    // from 0 to 1023.
                    uiRoute = (uint)(iWD2 & 16368) >> 4;
                    AddPacket(uiRoute, uiData);
                    liOffset = 0;
                }
                else
                {
                    if (lPacketID_Data == (int)Conversion.PacketIdTypes.DataLow)
                        lDataLowIndex = i;
                    else
                        lDataHighIndex = i;
                    // The accepted id becomes the offset, so the next word must carry the id one
                    // higher, unless it starts over with a data-low word.
                    liOffset = lPacketID_Data;
                }
            }

            if (liOffset == 1 || liOffset == 2)
                return lDataLowIndex;
            else return -1;

        }


        private int PacketId(UInt16 psValue)
        {
            return (psValue & 0xC000) >> 14;
        }
    }
}

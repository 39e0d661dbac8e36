/*
 * Wires selected bit ranges of one pipeline bus's data onto another bus, then optionally ties
 * their handshake signals together. DefineMap only records ranges. Nothing is connected until
 * CompleteMap walks the recorded list in order, so every range must be defined before that call.
 */
using System.Collections.Generic;

namespace RapidHDL
{
    public class PipelineReMap
    {
        PipelineBus oBusA;
        PipelineBus oBusB;
        List<BusMap> lMap;

        public PipelineReMap(PipelineBus poBusA, PipelineBus poBusB)
        {
            oBusA = poBusA;
            oBusB = poBusB;
            lMap = new List<BusMap>();
        }

        

        /* piAMSB - start with this MSB
         * piWidth - define this width
         * piBMSB - start the remap here
         * pbLSB - lsb is at this position?  The only way to determine MSB/LSB order!
         */
        public void DefineMap(int piAMSB, int piWidth, int piBMSB, bool pbLSB)
        {
            BusMap tMap;
            tMap = new BusMap();

            tMap.iABit = piAMSB;
            tMap.iWidth = piWidth;
            tMap.iBBit = piBMSB;
            tMap.bLSB = pbLSB;

            lMap.Add(tMap);
        }

        public void CompleteMap()
        {
            CompleteMap(false);
        }

        public void CompleteMap(bool pbConnectDataOnly)
        {
            foreach (BusMap tMap in lMap)
            {
                // With bLSB the range grows upward from the start bits, e.g. start 4 with width 3
                // connects A[4..6]. Without it the range runs downward, e.g. start 7 with width 3
                // connects A[7..5].
                if (tMap.bLSB)
                {
                    oBusA.Data.ConnectSubset(tMap.iABit, tMap.iABit + tMap.iWidth - 1, oBusB.Data, tMap.iBBit, tMap.iBBit + tMap.iWidth - 1);
                }
                else
                {
                    oBusA.Data.ConnectSubset(tMap.iABit, tMap.iABit - tMap.iWidth + 1, oBusB.Data, tMap.iBBit, tMap.iBBit - tMap.iWidth + 1);
                }

            }

            if (!pbConnectDataOnly)
            {
                oBusA.DataReady.Join(oBusB.DataReady);
                oBusA.Stall.Join(oBusB.Stall);
            }
        }
    }
}

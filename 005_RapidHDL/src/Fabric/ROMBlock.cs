using System;
using System.Collections.Generic;

namespace RapidHDL.Fabric
{
    /// <summary>
    /// ROM Block
    /// </summary>
    public class ROMBlock:Block
    {
        int iWidth;
        int iDepth;
        Dictionary<int,int> dicValues = new Dictionary<int,int>();

        /// <summary>
        /// Constructs a ROMBlock
        /// </summary>
        /// <param name="psName">Name of the block</param>
        /// <param name="piWidth">Width of the value in the table</param>
        /// <param name="piDepth">Number of elements in the table</param>
        public ROMBlock(string psName, int piWidth, int piDepth) :
        base(psName, "ROM")
        {
            iWidth = piWidth;
            iDepth = piDepth;

            // The address bus is sized from the depth by Conversion.MinBitWidth.
            CreateInput("ADDRESS", Conversion.MinBitWidth(piDepth));
            CreateOutput("DATA", piWidth);
        }

        internal override void GenerateStructure()
        {
            ROM oROM = new ROM(ParentComponent, "ram_" + sName, iWidth, iDepth);

            // The table holds addresses 0..Count-1 in insertion order. Unfilled addresses are left
            // to ROM.
            oROM.AddTable(dicValues);

            Inputs["ADDRESS"].LinkNodeVector(oROM.I_Address);
            Outputs["DATA"].LinkNodeVector(oROM.O_Value);
        }

        /// <summary>
        /// Adds a value to the ROM table
        /// </summary>
        /// <param name="piValue">Value to add</param>
        /// <param name="pbCompact">Checks first whether the value is already in the table</param>
        /// <returns>Position in the table (an address)</returns>
        public int AddValue(int piValue, bool pbCompact)
        {
            // Compact mode reuses the address of an identical value, so duplicate values share one
            // entry. The lookup is a linear scan.
            if (pbCompact)
            {
                foreach (int i in dicValues.Keys)
                {
                    if (piValue == dicValues[i])
                        return i;
                }
            }
            // Addresses are assigned in sequence from 0. Overflow adds the value first and then
            // reports an error, and the address is still returned.
            dicValues.Add(dicValues.Count, piValue);
            if (dicValues.Count > iDepth)
                ReportError("More than " + iDepth.ToString() + " values stored in ROM.");
            return dicValues.Count - 1;
        }
    }
}

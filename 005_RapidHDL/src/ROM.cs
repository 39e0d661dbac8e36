/*
 * Read-only memory built as a truth-table component, with a sink address vector and a source value
 * vector. Entries are added as fixed-width binary-string rows, and the Verilog output writes the
 * table as a lookup table.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL
{
    public class ROM : TruthTableComponent
    {
        public NodeVector I_Address;
        public NodeVector O_Value;

        private int iDepth;
        private int iWidth;
        private int iAddressWidth;

        public ROM(Component poParentComponent, String psName, int piWidth, int piDepth)
            : base(poParentComponent, psName)
        {
            iWidth = piWidth;
            iDepth = piDepth;

            // The address width is sized for the highest address, depth minus one, so addresses
            // run from 0 to depth-1.
            iAddressWidth = Conversion.MinBitWidth(piDepth - 1);

            GetTruthTable("ROM_" + psName, iAddressWidth, piWidth);

            I_Address = this.CreateNodeVector("ADDRESS_I", iAddressWidth, NodeFlowType.Sink);
            O_Value = this.CreateNodeVector("VALUE_O", iWidth, NodeFlowType.Source);
        }

        protected override void GenerateTruthTable()
        {
            // Starts the table with a row keyed "default" whose value is all zeros at the output
            // width.
            this.TruthTable.AddTableEntry("default", Conversion.IntToBinaryString(0, iWidth));            
        }

        public void AddEntry(int piAddress, int piValue)
        {
            // Address and value are each converted to binary strings at the address width and the
            // output width.
            this.TruthTable.AddTableEntry(Conversion.IntToBinaryString(piAddress,iAddressWidth),Conversion.IntToBinaryString(piValue,iWidth));
        }

        public void AddTable(Dictionary<int,int> pdicTable)
        {
            foreach (int iAddress in pdicTable.Keys)
            {
                AddEntry(iAddress, pdicTable[iAddress]);
            }
        }
        
        public override bool TransformStructureToVerilog()
        {
            WriteVerilogLookupTable();
            return true;
        }
    }
}

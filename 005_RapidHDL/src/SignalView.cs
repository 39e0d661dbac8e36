/*
 * Reads back a bit range of a node vector for display, from FPGA memory when RunFromXilinx is set
 * and from the simulation otherwise. ValueAsString picks the source, and ValueAsInt and
 * FormattedValue build on it. The range iStart to iEnd and the padding flag apply in both paths.
 * GetSimulationState sums up the stability of the range's nets and of the owning component.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace RapidHDL
{
    /// <summary>
    /// Used by the hardware tree view to display current values of a node vector.
    /// </summary>
    public class SignalView
    {
        private int iStart;
        private int iEnd;
        private bool bPadLeft;
        private int iWidth;
        private int iDataWidth;
        private string sName;
        private RapidHardware RapidHardware;

        public int Width
        {
            get { return iWidth; }
        }

        private NodeVector nvDataView = null; 
        public NodeVector DataView
        {
            get { return nvDataView; }
        }

        private string sTag = "";
        
        public bool Hidden = false;
        
        public ArrayList AddressLines = new ArrayList();
        public Dictionary<int, NodeVector> InterfaceNodeVectors;

        public SignalView(String psName, NodeVector pnvNodeVector, int piStartBit, int piEndBit, bool pbPadLeft)
        {
            nvDataView = pnvNodeVector;
            sName = psName;
            iStart = piStartBit;
            iEnd = piEndBit;
            bPadLeft = pbPadLeft;

            // Counts every node in the vector, not just the iStart..iEnd range, and Width reports
            // this full count.
            iWidth = pnvNodeVector.Nodes.Count;

            RapidHardware = pnvNodeVector.ParentComponent.RapidHardware;
            // Width of one data-out word; every FPGA read except the last is padded to it.
            iDataWidth = RapidHardware.Structure.ExternalInterface.DataOut.Width;

            InterfaceNodeVectors = new Dictionary<int, NodeVector>();
        }

        public string ValueFromFPGA
        {
            get
            {
                string sReadBit = "";
                string sReturnValue = "";

                // Each read is prepended, so the first address forms the rightmost, lowest bits:
                // with 16-bit words, two reads give word 1 followed by word 0 in one 32-character
                // string.
                for(int iIndex=0;iIndex<AddressLines.Count;iIndex++)
                {
                    int iAddress = (int)AddressLines[iIndex];
                    if(iIndex!=AddressLines.Count - 1)
                        sReadBit = Conversion.IntToBinaryString(RapidHardware.FPGAInterface.ReadMemory(iAddress),iDataWidth);
                    else
                        sReadBit = Conversion.IntToBinaryString(RapidHardware.FPGAInterface.ReadMemory(iAddress));
                    sReturnValue = sReadBit + sReturnValue;
                }

                // A result shorter than the vector is zero-filled on the left before the range is
                // cut out.
                if(sReturnValue.Length<iWidth)
                    sReturnValue = new String('0',iWidth - sReturnValue.Length) + sReturnValue;

                return Conversion.SelectBinarySubset(sReturnValue,iStart,iEnd,bPadLeft);
            }
        }

        public string ValueFromSimulation
        {
            get
            {
                return nvDataView.NodeVectorAsStringSubset(iStart,iEnd,bPadLeft);
            }
        }

        public string ValueAsString
        {
            get
            {
                if (RapidHardware.Settings.RunFromXilinx)
                    return ValueFromFPGA;
                else
                    return ValueFromSimulation;
            }
        }

        public Int32 ValueAsInt
        {
            get 
            {
                return Conversion.StringBinaryToInt(ValueAsString);
            }
        }

        public string Name
        {
            get { return sName; }
        }

        public String GetSimulationState()
        {
            // Produces a string such as "NI-S:NO-U:CI-S:CO-S": net input and net output over nodes
            // iStart..iEnd, then the parent component's input and output.
            string sStates = "NI-";

            bool bStateSet = true;
            for (int iIndex = this.iStart; iIndex <= iEnd;iIndex++)
            {
                Node oNode = (Node)nvDataView.Nodes[iIndex];
                // A single unstable node anywhere in the range marks the whole range U.
                if (oNode.Net.SimulationStateInput == SimulationState.Unstable)
                    bStateSet = false;
            }
            if (bStateSet)
                sStates += "S";
            else
                sStates += "U";

            sStates += ":NO-";

            bStateSet = true;
            for (int iIndex = this.iStart; iIndex <= iEnd; iIndex++)
            {
                Node oNode = (Node)nvDataView.Nodes[iIndex];
                if (oNode.Net.SimulationStateOutput == SimulationState.Unstable)
                    bStateSet = false;
            }
            if (bStateSet)
                sStates += "S";
            else
                sStates += "U";

            sStates += ":CI-";
            // Component flags count as S only when exactly Stable, while node flags turn U only
            // when exactly Unstable, so any other state reads differently in the two halves.
            if (nvDataView.ParentComponent.SimulationStateInput == SimulationState.Stable)
                sStates+="S";
            else
                sStates+="U";

            sStates += ":CO-";
            if (nvDataView.ParentComponent.SimulationStateOutput == SimulationState.Stable)
                sStates += "S";
            else
                sStates += "U";

            return sStates;
        }

        public String Addresses
        {
            get
            {
                // Same comma-separated form as the source's address list, e.g. "7,8", or empty
                // with no lines.
                String sAddressLines = "";
                if (AddressLines.Count == 0)
                    return "";
                foreach (int iAddressLines in AddressLines)
                {
                    sAddressLines += iAddressLines.ToString();
                    sAddressLines += ",";
                }
                sAddressLines = sAddressLines.Substring(0, sAddressLines.Length - 1);
                return sAddressLines;
            }
        }

        private SignalFormat sfFormat = SignalFormat.Binary;
        public SignalFormat SignalFormat
        {
            get { return sfFormat; }
            set { sfFormat = value; }
        }

        public String Tag
        {
            get { return sTag; }
            set { sTag = value; }
        }

        /// <summary>
        /// Read-only here; unlike SignalSource, a view cannot be written.
        /// </summary>
        public string FormattedValue
        {
            get
            {
                return Conversion.StringBinaryFormat(ValueAsString,sfFormat);
            }
        }

        public String NameHDL
        {
            get
            {
                return sName.Replace('.', '_');
            }
        }

        public NodeVector GetTopLevelComponentOutput()
        {
            // Finds the top-level output through the net of bit 0 and the node that net selects
            // for the top-level component.
            Net oNet = nvDataView[0].Net;
            Node oRetNode = oNet.SelectCriticalNode(RapidHardware.Structure.TopLevelComponent);
            return oRetNode.ParentNodeVector;
        }

        public bool IsIOTest
        {
            // Matches the hidden view TopLevelComponent registers as ".io_test".
            get { return sName == ".io_test"; }
        }
    }
}

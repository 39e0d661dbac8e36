/*
 * Holds an integer value for a named signal and drives it into the design once connected. The
 * first ConnectNodeVector call creates an output vector on the external interface and links it to
 * the target. Later changes through ValueAsInt, ValueAsString or FormattedValue go through
 * UpdateValue. That writes FPGA memory over the address lines when running from Xilinx, and
 * otherwise updates the simulation. Before any connection a new value is only stored.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace RapidHDL
{
    /// <summary>
    /// Used by the hardware tree view to drive the value on a node vector.
    /// </summary>
    public class SignalSource
    {
        private int iValue;
        private string sName;
        private int iWidth;
        /// <summary>
        /// Bit width of one data-in word of the external interface, refreshed on each connection;
        /// the Xilinx path cuts the value into pieces of this width.
        /// </summary>
        private int iSubWidth;

        public int Width
        {
            get { return iWidth; }
        }

        private NodeVector nvDataOut = null;
        public NodeVector DataOut
        {
            get { return nvDataOut; }
        }
        public bool Hidden = false;
        private SystemInterface oSystemInterface = null;
        private RapidHardware RapidHardware = null;
        public bool InterfaceSource = false;

        public SignalSource(String psName, int piWidth, int piValue)
        {
            sName = psName;
            iValue = piValue;
            iWidth = piWidth;

            InterfaceNodeVectors = new Dictionary<int, NodeVector>();
        }

        private SignalFormat sfFormat = SignalFormat.Binary;
        /// <summary>
        /// Memory addresses that carry this signal; index 0 receives the first slice of the value.
        /// The entries are boxed ints read back with casts.
        /// </summary>
        public ArrayList AddressLines = new ArrayList();
        public Dictionary<int, NodeVector> InterfaceNodeVectors;

        public void ConnectNodeVector(NodeVector pnvIn, String psValue)
        {
            // Each 'x' counts as 0, e.g. "1x1" is read as "101", and a string that then fails the
            // numeric check becomes 0.
            String sBinary = psValue.Replace('x', '0');
            if (!Conversion.IsNumeric(sBinary))
                sBinary = "0";
            iValue = Conversion.StringBinaryToInt(sBinary);
            ConnectNodeVector(pnvIn, iValue);
        }

        public void ConnectNodeVector(NodeVector pnvIn, int piValue)
        {
            // The output vector and hardware references are created only once; later calls only
            // reconnect it to a new target.
            if (nvDataOut == null)
            {
                oSystemInterface = pnvIn.ParentComponent.RapidHardware.SystemInterface;
                RapidHardware = oSystemInterface.RapidHardware;
                nvDataOut = new NodeVector(pnvIn.ParentComponent.RapidHardware.Structure.ExternalInterface, sName, iWidth);
            }

            nvDataOut.Connection = pnvIn;
            iValue = piValue;
            iSubWidth = RapidHardware.Structure.ExternalInterface.DataIn.Width;
            UpdateValueSimulation();
        }

        public string ValueAsString
        {
            get 
            {
                return Conversion.IntToBinaryString(iValue,iWidth);
            }
            set 
            {
                String sBinary = value.Replace('x', '0');
                if (!Conversion.IsNumeric(sBinary))
                    sBinary = "0";
                ValueAsInt = Conversion.StringBinaryToInt(sBinary);
            }
        }

        public int ValueAsInt
        {
            get 
            {
                return iValue; 
            }
            set 
            {
                iValue = value;
                UpdateValue();
            }
        }

        private void UpdateValue()
        {
            // With nothing connected there is nothing to drive, so only the stored value changes.
            if (nvDataOut == null)
                return;

            if (RapidHardware.Settings.RunFromXilinx)
                UpdateValueXilinx();
            else
                UpdateValueSimulation();
        }

        private void UpdateValueXilinx()
        {
            if (iValue == 0x7EFAFFFE)
                Console.WriteLine("Debug");

            String sValue = ValueAsString;

            // With several address lines, line i gets positions iSubWidth*i through
            // iSubWidth*i+iSubWidth-1, e.g. 0–15 and 16–31 for a 16-bit data-in; a single line
            // gets the whole value.
            for (int iIndex=0;iIndex<AddressLines.Count;iIndex++)
            {
                int iAddress = (int)AddressLines[iIndex];
                String sWriteBit;
                if(AddressLines.Count>1)
                {
                    int iStart = iSubWidth * iIndex;
                    int iEnd = iStart + iSubWidth - 1;
                    sWriteBit = Conversion.SelectBinarySubset(sValue, iStart, iEnd,true);
                }
                else
                {
                    sWriteBit = sValue;
                }

                RapidHardware.FPGAInterface.WriteMemory(iAddress,Conversion.StringBinaryToInt(sWriteBit));
            }
        }

        private void UpdateValueSimulation()
        {
            if (InterfaceSource)
            {
                // The forced write is bracketed by destabilizing each bit's net before it and
                // stabilizing it after.
                foreach (Node oNode in nvDataOut.Nodes)
                {
                    oNode.Net.SimulationDestabilizeNet();
                }

                nvDataOut.ForceNodeStatesAsString(Conversion.IntToBinaryString(iValue,iWidth));

                foreach (Node oNode in nvDataOut.Nodes)
                {
                    oNode.Net.SimulationStabilizeNet();
                }
            }
            else
            {
                // A non-interface source is written only when it has exactly one address line;
                // otherwise the simulation is left unchanged.
                if (AddressLines.Count != 1)
                    return;

                int iAddress = (int)AddressLines[0];
                RapidHardware.Structure.ExternalInterface.SimulateWrite(iAddress, iValue);
            }
        }

        public string Name
        {
            get { return sName; }
        }

        public String Addresses
        {
            get
            {
                // Comma-separated list such as "4,5"; the trailing comma is cut off, and no lines
                // gives an empty string.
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

        public SignalFormat SignalFormat
        {
            get { return sfFormat; }
            set { sfFormat = value; }
        }

        public string FormattedValue
        {
            get
            {
                return Conversion.StringBinaryFormat(ValueAsString, sfFormat);
            }
            set
            {
                ValueAsString = Conversion.StringFormatToBinary(value, sfFormat, iWidth);
            }
        }

        public String NameHDL
        {
            get
            {
                // Dots become underscores, e.g. "core.pc" gives "core_pc", which TopLevelComponent
                // uses as the Verilog port name.
                return sName.Replace('.', '_');
            }
        }

        public NodeVector GetTopLevelComponentInput()
        {
            // Follows the net of bit 0 to the node that net selects for the top-level component
            // and returns that node's vector; this needs a prior connection.
            Net oNet = nvDataOut[0].Net;
            Node oRetNode = oNet.SelectCriticalNode(RapidHardware.Structure.TopLevelComponent);
            return oRetNode.ParentNodeVector;
        }

        public bool IsIOTest
        {
            // Matches the name under which TopLevelComponent registers its hidden io_test source.
            get { return sName == "io_test_source"; }
        }
    }
}

using System;
using System.Collections.Generic;

namespace RapidHDL
{
    /// <summary>
    /// MicroCoreTable
    /// </summary>
    public class MicroCoreTable
    {
        /// <summary>
        /// Table of opcodes which define this microprocessor
        /// name :: opcode
        /// </summary>
        public Dictionary<string, MicroCoreOp> Ops = new Dictionary<string, MicroCoreOp>();

        /// <summary>
        /// Table of status bits
        /// name :: ordinal
        /// </summary>
        public Dictionary<string, int> StatusBits = new Dictionary<string, int>();

        /// <summary>
        /// Table of control bits / signals in order they appear
        /// name :: ordinal
        /// </summary>
        public Dictionary<string, int> ControlStates = new Dictionary<string, int>();

        /// <summary>
        /// Table of labels / addresses
        /// label :: address
        /// </summary>
        public Dictionary<string, int> Labels = new Dictionary<string, int>();
        /// <summary>
        /// The first address handed out is 1, because NextAddress increments before returning.
        /// </summary>
        int iCurrentAddress = 0;

        int iWidth;

        /// <summary>
        /// ROM table being created
        /// </summary>
        public Dictionary<int, int> ROM = new Dictionary<int,int>();

        /// <summary>
        /// Adds an opcode to the microcore
        /// </summary>
        /// <param name="sOpName">Name of opcode</param>
        /// <returns>MicroCoreOp used to define the operation</returns>
        public MicroCoreOp AddOp(string sOpName)
        {
            MicroCoreOp oOp = new MicroCoreOp(this, sOpName);
            this.Ops.Add(sOpName, oOp);
            return oOp;
        }

        /// <summary>
        /// Width of the ROM in bits
        /// </summary>
        public int Width
        {
            get { return iWidth; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public MicroCoreTable()
        {
            
        }

        /// <summary>
        /// Returns the ordinal for a given status bit
        /// </summary>
        /// <param name="psStatusBit">status bit by name</param>
        /// <returns>ordinal in table</returns>
        internal int StatusBitToCode(string psStatusBit)
        {
            if (StatusBits.ContainsKey(psStatusBit)) 
                return StatusBits[psStatusBit];
            else
            {
                // Unknown names are registered on first use and numbered in order of first request
                // from 0. Ordinals therefore depend on call order.
                int iCode = StatusBits.Count;
                StatusBits.Add(psStatusBit, iCode);
                return iCode;
            }
        }

        /// <summary>
        /// Converts a control bit/signal by name to ordinal within the datapath
        /// </summary>
        /// <param name="psCode">control bit by name</param>
        /// <returns>ordinal in the output</returns>
        internal int ControlStateToCode(string psCode)
        {
            if (ControlStates.ContainsKey(psCode))
                return ControlStates[psCode];
            else
            {
                int iState = ControlStates.Count;
                ControlStates.Add(psCode, iState);
                return iState;
            }
        }

        #region address and label helpers

        internal int NextAddress()
        {
            return NextAddress("");
        }
        internal int NextAddress(string psLabel)
        {
            iCurrentAddress++;
            // The empty label is never stored, so this check only throws for real labels.
            // Unlabelled calls still use up an address.
            if (Labels.ContainsKey(psLabel))
            {
                throw new Exception("Label named " + psLabel + " already exists.");
            }
            if (psLabel != "")
                Labels.Add(psLabel, iCurrentAddress);
            return iCurrentAddress;
        }

        internal int LabelToAddress(string psLabel)
        {
            if (!Labels.ContainsKey(psLabel))
                throw new Exception("Label : {" + psLabel + "} does not exist.");
            return Labels[psLabel];
        }
        #endregion

        internal void DefineROM(int piAddress, int piValue)
        {
            // Dictionary.Add throws if the same address is defined twice.
            ROM.Add(piAddress, piValue);
        }

        /// <summary>
        /// Compiles the ROM using the width defined by the system
        /// </summary>
        public void CompileROM()
        {
            // A width of 0 lets CompileROM size the ROM from the largest address.
            CompileROM(0);
        }

        /// <summary>
        /// Compiles the ROM using a given width
        /// </summary>
        /// <param name="piWidth">Width of ROM in bits</param>
        public void CompileROM(int piWidth)
        {
            // Values below 1 mean automatic sizing from the address width.
            iWidth = piWidth;
            // A second compile hands out the same addresses and labels again.
            iCurrentAddress = 0;
            Labels.Clear();
            int iMaxAddress = 0;

            // Every op is compiled before any PostCompile runs, so labels from all ops exist
            // before addresses are resolved.
            foreach (MicroCoreOp oOp in Ops.Values)
            {
                oOp.Compile();
            }

            foreach (MicroCoreOp oOp in Ops.Values)
            {
                int iMax = oOp.PostCompile();
                if (iMax > iMaxAddress) iMaxAddress = iMax;
            }

            //exact fit but add two more bits to pad with zeroes at top
            int iAddressWidth = Conversion.MinBitWidth(iMaxAddress) + 2;
            if (iWidth < 1)
                iWidth = iAddressWidth;
            else
            {
                if (iWidth < iAddressWidth) throw new Exception("ROM width needs to be at least " + iAddressWidth.ToString() + " bits.");
            }

            // Entries added during compilation are discarded, and the table is rebuilt from
            // scratch below.
            ROM.Clear();

            foreach (MicroCoreOp oOp in Ops.Values)
            {
                oOp.WriteROMTable(iWidth - 2); //account for the top 2 bits now which do not exist
            }
            ReportContents();
        }

        /// <summary>
        /// For debugging purposes only
        /// </summary>
        /// <returns>table as string</returns>
        public string ReportContents()
        {
            string sTable = "";
            foreach (MicroCoreOp oOp in Ops.Values)
            {
                sTable += oOp.ReportContents() + "\n";
            }
            // This writes to the console on every compile.
            Console.WriteLine(sTable);
            return sTable;
        }
    }
}

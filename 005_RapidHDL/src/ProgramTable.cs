/*
 * Assembles a text microprogram into ROM images from opcodes looked up in a MicroCoreTable, code
 * labels, named constants and breakpoints. CompileLine parses one line at a time, appending
 * entries at consecutive addresses and accumulating error text. CompileToROM then resolves
 * constants, deduplicates them into a constant table, derives the field widths and packs each
 * instruction word as a constant index above the opcode. The stream entry points run both stages
 * and throw if either produced errors; the RAM variant also keeps raw opcode and constant values
 * per address.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

namespace RapidHDL
{
    public class ProgramTable
    {
        MicroCoreTable oOpTable;

        /// <summary>
        /// Address given to the next added entry or code label; it starts at the start address and
        /// advances only when an instruction is added.
        /// </summary>
        int iNextAddress = 0;

        /// <summary>
        /// Counts every line passed to CompileLine, blanks and comments included, so it tracks the
        /// source line number.
        /// </summary>
        int iCurrentLine = 0;

        /// <summary>
        /// Added to the program size when sizing the PC, so a program placed at a higher start
        /// address still fits.
        /// </summary>
        int iStartAddress = 0;

        /// <summary>
        /// Label name to value: a code address for 'name:' lines or an explicit number for 'name =
        /// value' lines; both kinds share one namespace.
        /// </summary>
        Dictionary<string, int> dicLabels = new Dictionary<string, int>();

        Dictionary<int, ProgramEntry> dicProgram = new Dictionary<int, ProgramEntry>();

        /// <summary>
        /// Constant value to its slot in the constant table; with dicConstants, the reverse map, it
        /// gives each distinct constant one slot.
        /// </summary>
        Dictionary<int, int> dicConstantIndex = new Dictionary<int, int>();

        Dictionary<int, int> dicConstants = new Dictionary<int, int>();

        /// <summary>
        /// Instruction address to packed instruction word, filled by CompileToROM.
        /// </summary>
        Dictionary<int, int> dicProgramROM = new Dictionary<int, int>();

        Dictionary<int, int> dicConstantROM = new Dictionary<int, int>();

        Dictionary<int, int> dicProgramRAMConstant = new Dictionary<int, int>();

        Dictionary<int, int> dicProgramRAMIR = new Dictionary<int, int>();

        /// <summary>
        /// Instruction address to the running line counter at the moment the entry was added.
        /// </summary>
        Dictionary<int, int> dicAddressToLine = new Dictionary<int, int>();

        /// <summary>
        /// Addresses of the instruction that follows each BREAK line.
        /// </summary>
        List<int> lBreakpoints = new List<int>();

        int iIRWidth = 0;

        int iConstWidth = 0;

        int iConstAddrWidth = 0;

        int iPCWidth = 0;

        string sErrors = "";

        string sFileText = "";

        public ProgramTable(MicroCoreTable poOpTable)
        {
            oOpTable = poOpTable;
            iNextAddress = 0;
        }

        public ProgramTable(MicroCoreTable poOpTable, int piStartAddress)
        {
            oOpTable = poOpTable;
            iNextAddress = piStartAddress;
            iStartAddress = piStartAddress;
        }

        public string Errors
        {
            get
            {
                return sErrors;
            }
        }

        public Dictionary<int, int> AddressToLine
        {
            get
            {
                return dicAddressToLine;
            }
        }

        public int IRWidth
        {
            get
            {
                return iIRWidth;
            }
        }

        public int ConstWidth
        {
            get
            {
                return iConstWidth;
            }
        }

        public int ConstAddrWidth
        {
            get
            {
                return iConstAddrWidth;
            }
        }

        public int PCWidth
        {
            get
            {
                return iPCWidth;
            }
        }

        public string AddEntry(string psOpCode, string psConstant)
        {
            return AddEntry(psOpCode, psConstant, 0);
        }

        public string AddEntry(string psOpCode)
        {
            return AddEntry(psOpCode, "0", 0);
        }

        public string AddEntry(string psOpCode, int piLineNumber)
        {
            return AddEntry(psOpCode, "0", piLineNumber);
        }

        /// <summary>
        /// An entry whose constant is a label name keeps the text until CompileToROM, so labels
        /// defined further down the source can still be used.
        /// </summary>
        public string AddEntry(string psOpCode, string psConstant, int piLineNumber)
        {
            if (!oOpTable.Ops.ContainsKey(psOpCode))
                return "Op Code {" + psOpCode + "} is unrecognized.  Line - " + piLineNumber.ToString();

            MicroCoreOp oOp = oOpTable.Ops[psOpCode];
            
            ProgramEntry oEntry = new ProgramEntry();
            oEntry.Constant = psConstant;
            oEntry.OpCode = psOpCode;
            oEntry.iOpCode = oOp.Address;
            oEntry.LineNumber = piLineNumber;
            oEntry.iAddress = iNextAddress;
            dicProgram.Add(iNextAddress, oEntry);

            // Uses the running line counter rather than piLineNumber, so entries added outside
            // CompileLine map to the last compiled line.
            dicAddressToLine.Add(iNextAddress, iCurrentLine);
            iNextAddress++;

            return "";
        }

        public string AddLabel(string psLabel)
        {
            if (dicLabels.ContainsKey(psLabel))
                return "Label {" + psLabel + "} is defined more than once.";

            // A code label takes the address of the next instruction added, so a label directly
            // before an op points at that op.
            dicLabels.Add(psLabel, iNextAddress);

            return "";
        }

        public string AddLabel(string psLabel, int piValue, int piLineNumber)
        {
            if (dicLabels.ContainsKey(psLabel))
                return "Label {" + psLabel + "} is defined more than once.  Line - " + piLineNumber.ToString();

            dicLabels.Add(psLabel, piValue);

            return "";
        }

        public string AddLabel(string psLabel, int piValue)
        {
            return AddLabel(psLabel, piValue, 0);
        }

        public string AddLabel(string psLabel, string psValue, int piLineNumber)
        {
            // A non-numeric value is rejected rather than looked up as another label.
            if (!Conversion.IsAnyStringNumeric(psValue))
                return "Value {" + psValue + "} is not numeric.  Line - " + piLineNumber.ToString();

            int iValue = Conversion.AnyStringToInt(psValue);

            return AddLabel(psLabel, iValue, piLineNumber);
        }

        public string AddLabel(string psLable, string psValue)
        {
            return AddLabel(psLable, psValue, 0);
        }


        /// <summary>
        /// Must run after all lines are added: it resolves each constant, builds the constant
        /// table, sets the widths and then packs the instruction words. An unresolved label adds an
        /// error and uses 0 as its value.
        /// </summary>
        public void CompileToROM()
        {
            int iLargest = 0;
            foreach (ProgramEntry oEntry in dicProgram.Values)
            {
                if (Conversion.IsAnyStringNumeric(oEntry.Constant))
                    oEntry.iConstant = Conversion.AnyStringToInt(oEntry.Constant);
                else
                {
                    if (dicLabels.ContainsKey(oEntry.Constant))
                    {
                        oEntry.iConstant = dicLabels[oEntry.Constant];
                    }
                    else
                    {
                        oEntry.iConstant = 0;
                        sErrors += "ERROR: Invalid Label {" + oEntry.Constant + "} - Line " + oEntry.LineNumber.ToString() + "\n";
                    }
                }

                // iLargest ends up as the constant of the largest magnitude, and MinBitWidth is
                // applied to it to size the constant field.
                if (System.Math.Abs((long)oEntry.iConstant) > System.Math.Abs((long)iLargest))
                {
                    if (oEntry.iConstant < 0)
                    {
                        if (oEntry.iConstant < iLargest)
                            iLargest = oEntry.iConstant;
                    }
                    else
                        iLargest = oEntry.iConstant;
                }

                // Equal constants share one slot, and slots are numbered in the order values are
                // first seen, e.g. constants 5, 0, 5 get slots 0, 1, 0.
                if (dicConstantIndex.ContainsKey(oEntry.iConstant))
                {
                    oEntry.iConstantAddress = dicConstantIndex[oEntry.iConstant];
                }
                else
                {
                    int iIndex = dicConstants.Count;
                    dicConstants.Add(iIndex, oEntry.iConstant);
                    dicConstantIndex.Add(oEntry.iConstant, iIndex);
                    oEntry.iConstantAddress = iIndex;
                }
            }

            // One bit is added on top of MinBitWidth of the largest-magnitude constant, e.g. if
            // MinBitWidth gives 4 bits, the field is 5 bits.
            iConstWidth = Conversion.MinBitWidth(iLargest) + 1;
            // Widths are sized for the highest index, count - 1, e.g. 5 distinct constants size
            // for index 4.
            iConstAddrWidth = Conversion.MinBitWidth(dicConstants.Count - 1);
            iIRWidth = Conversion.MinBitWidth(oOpTable.ROM.Count - 1);
            // The PC must reach the last address, start + count - 1, e.g. start 0 with 10 entries
            // sizes for 9.
            iPCWidth = Conversion.MinBitWidth(iStartAddress + dicProgram.Count - 1);

            foreach (ProgramEntry oEntry in dicProgram.Values)
            {
                string sIROPCODE = Conversion.IntToBinaryString(oEntry.iOpCode, iIRWidth);
                string sIRAdd = Conversion.IntToBinaryString(oEntry.iConstantAddress, iConstAddrWidth);

                // The constant index bits are placed in front of the opcode bits, e.g. index '10'
                // and opcode '101' form '10101', which is 21.
                int iIRReg = Conversion.StringBinaryToInt(sIRAdd + sIROPCODE);

                dicProgramROM.Add(oEntry.iAddress, iIRReg);
            }

            foreach (int i in dicConstants.Keys)
            {
                int iConst = dicConstants[i];

                if (iConst < 0)
                {
                    long lConst = Conversion.TwosComplementLong(System.Math.Abs((long)iConst), iConstWidth);
                }

                // Constants are stored by slot index as their plain int value.
                dicConstantROM.Add(i, iConst);
            }

            ReportContents();
            Console.WriteLine("PROGRAM LAST ADDRESS: " + iNextAddress.ToString());
        }


        /// <summary>
        /// Parses one source line and returns false on a syntax or lookup error, appending a
        /// message to Errors; blank and comment lines return true. Forms are tried in order:
        /// 'label:', 'name = value', a lone word (BREAK or an opcode without a constant), then
        /// 'opcode constant'.
        /// </summary>
        public bool CompileLine(string psLine)
        {
            int iSplit = 0;
            string sResult = "";

            iCurrentLine++;

            // '//' is rewritten to '*' so both comment markers are cut at the first '*', keeping
            // the text before it, e.g. 'ADD 3 // inc' becomes 'ADD 3 '.
            string sStrippedLine = psLine.Replace("//", "*");
            int iComment = sStrippedLine.IndexOf('*');
            if (iComment > -1)
            {
                if (iComment == 0)
                    return true;

                sStrippedLine = sStrippedLine.Substring(0, iComment);
            }

            // Upper-casing makes opcodes, labels and BREAK case-insensitive.
            sStrippedLine = Utility.ReduceSpaces(sStrippedLine).ToUpper();
            if (sStrippedLine.Length == 0)
                return true;
            else if (sStrippedLine.Substring(0, 1) == "*")
                return true;

            // A colon anywhere selects the label form, and the label is everything but the last
            // character, so 'LOOP:' gives LOOP while 'A:B' keeps a colon and fails the syntax
            // check.
            if (sStrippedLine.Contains(":"))
            {
                string sLabel = sStrippedLine.Substring(0, sStrippedLine.Length - 1);

                if (sLabel.Contains(":") || sLabel.Contains(" ") || sLabel.Contains("="))
                {
                    sErrors += "ERROR: Syntax Error - Line " + iCurrentLine.ToString() + "\n";
                    return false;
                }
                else if (Conversion.IsAnyStringNumeric(sLabel))
                {
                    sErrors += "ERROR: Label is Numeric - Line " + iCurrentLine.ToString() + "\n";
                    return false;
                }

                sResult = AddLabel(sLabel, iNextAddress, iCurrentLine);
                if (sResult.Length > 0)
                {
                    sErrors += "ERROR: " + sResult + "\n";
                    return false;
                }

                return true;
            }
            else if (sStrippedLine.Contains("="))
            {
                // Name = value defines a constant label, with spaces around '=' trimmed, e.g. 'MAX
                // = 16' stores MAX as 16.
                iSplit = sStrippedLine.IndexOf('=');
                string sLable = sStrippedLine.Substring(0, iSplit).Trim();
                string sVal = sStrippedLine.Substring(iSplit + 1, sStrippedLine.Length - iSplit - 1).Trim();

                if (sLable.Contains(":") || sLable.Contains(" ") || sLable.Contains("="))
                {
                    sErrors += "ERROR: Syntax Error - Line " + iCurrentLine.ToString() + "\n";
                    return false;
                }


                sResult = AddLabel(sLable, sVal, iCurrentLine);
                if (sResult.Length > 0)
                {
                    sErrors += "ERROR: " + sResult + "\n";
                    return false;
                }

                return true;
            }
            else if (sStrippedLine.Contains(" ") == false)
            {
                // BREAK records the address of the next instruction and adds no entry.
                if (sStrippedLine == "BREAK")
                {
                    lBreakpoints.Add(iNextAddress);
                    return true;
                }
                else
                {
                    sResult = AddEntry(sStrippedLine, iCurrentLine);
                    if (sResult.Length > 0)
                    {
                        sErrors += "ERROR: " + sResult + "\n";
                        return false;
                    }

                    return true;
                }
            }
            else
            {
                // The line is split at the first space; anything after a second space leaves a
                // space in the constant and is a syntax error, e.g. 'LD 1 2'.
                iSplit = sStrippedLine.IndexOf(' ');
                string sOpCode = sStrippedLine.Substring(0, iSplit).Trim();
                string sConstant = sStrippedLine.Substring(iSplit + 1, sStrippedLine.Length - iSplit - 1).Trim();

                if (sConstant == "")
                    sConstant = "0";

                if (sOpCode.Contains(" ") || sConstant.Contains(" "))
                {
                    sErrors += "ERROR: Syntax Error - Line " + iCurrentLine.ToString() + "\n";
                    return false;
                }

                sResult = AddEntry(sOpCode, sConstant, iCurrentLine);
                if (sResult.Length > 0)
                {
                    sErrors += "ERROR: " + sResult + "\n";
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Reads a resource embedded in the executing assembly by its manifest name.
        /// </summary>
        public void CompileResourceToROM(string psResourcePath)
        {
            Assembly asm = Assembly.GetExecutingAssembly();

            Stream stream = asm.GetManifestResourceStream(psResourcePath);

            StreamReader oSR = new StreamReader(stream);

            CompileStreamToROM(oSR);
        }

        public void CompileFileToROM(string psFilePath)
        {
            StreamReader oSR = new StreamReader(psFilePath);

            CompileStreamToROM(oSR);
        }

        /// <summary>
        /// Every line is compiled even after an error, so all messages are gathered before the
        /// exception is thrown; the raw text is also kept in FileText.
        /// </summary>
        public void CompileStreamToROM(StreamReader poStreamReader)
        {
            StreamReader oSR = poStreamReader;

            // An empty stream reads no line and gives an empty program.
            while (!oSR.EndOfStream)
            {
                string sLine = oSR.ReadLine();
                sFileText += sLine + "\n";
                CompileLine(sLine);
            }

            // Parse errors stop here, so CompileToROM does not run on an incomplete program.
            if (sErrors != "")
            {
                Console.WriteLine(sErrors);
                throw new Exception(sErrors);
            }

            CompileToROM();

            // Unresolved labels found while building the ROM are reported the same way.
            if (sErrors != "")
            {
                Console.WriteLine(sErrors);
                throw new Exception(sErrors);
            }


        }

        public Dictionary<int, int> ProgramROM
        {
            get
            {
                return dicProgramROM;
            }
        }

        public Dictionary<int, int> ConstantROM
        {
            get
            {
                return dicConstantROM;
            }
        }

        public List<int> Breakpoints
        {
            get
            {
                return lBreakpoints;
            }
        }

        /// <summary>
        /// Prints and returns a listing. Labels are placed before the instruction they point at.
        /// Each line then gives the address in decimal and binary, the opcode name, bits and
        /// number, the constant text, its resolved value and its constant slot. The bit widths come
        /// from CompileToROM.
        /// </summary>
        public string ReportContents()
        {
            string sResult = "";
            string sLine = "";
            foreach (ProgramEntry oEntry in dicProgram.Values)
            {
                string sIROPCODE = Conversion.IntToBinaryString(oEntry.iOpCode, iIRWidth);
                string sIRAdd = Conversion.IntToBinaryString(oEntry.iConstantAddress, iConstAddrWidth);
                int iIRReg = Conversion.StringBinaryToInt(sIRAdd + sIROPCODE);
                // Any label whose value equals this address is printed, including value labels
                // that happen to share the number.
                foreach (string sLabel in dicLabels.Keys)
                {
                    if (dicLabels[sLabel] == oEntry.iAddress)
                    {
                        sResult += sLabel + ": " + oEntry.iAddress + "\n";
                    }
                }

                sLine = oEntry.iAddress.ToString().PadRight(10);
                sLine += Conversion.IntToBinaryString(oEntry.iAddress, iPCWidth) + "  ";
                sLine += oEntry.OpCode.PadRight(15);
                sLine += sIROPCODE + "   ";
                sLine += oEntry.iOpCode.ToString().PadRight(10);
                sLine += oEntry.Constant.PadRight(20);
                sLine += oEntry.iConstant.ToString().PadRight(15);
                sLine += oEntry.iConstantAddress.ToString();
                sLine += "\n";
                sResult += sLine;

            }

            Console.WriteLine(sResult);

            return sResult;

        }

        public string FileText
        {
            get
            {
                return sFileText;
            }
        }

        public Dictionary<int, int> ProgramRAMConstant
        {
            get
            {
                return dicProgramRAMConstant;
            }
        }

        public Dictionary<int, int> ProgramRAMIR
        {
            get
            {
                return dicProgramRAMIR;
            }
        }

        /// <summary>
        /// Runs the full ROM compile first, then keeps each entry's opcode number and resolved
        /// constant unpacked, keyed by address.
        /// </summary>
        public void CompileFileToRAM(string psFilePath)
        {
            CompileFileToROM(psFilePath);

            foreach (ProgramEntry oEntry in dicProgram.Values)
            {
                int iOP = oEntry.iOpCode;
                int iAddr = oEntry.iAddress;
                int iConst = oEntry.iConstant;
                dicProgramRAMConstant.Add(iAddr, iConst);
                dicProgramRAMIR.Add(iAddr, iOP);
            }

        }

    }
}

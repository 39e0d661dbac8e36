/*
 * Represents one op of a microcode table as an ordered list of instructions and turns it into ROM
 * words. Instructions are built with the Add methods and then compiled in passes. Compile assigns
 * addresses and a 2-bit instruction type (0 control, 1 final control, 2 jump, 3 status test).
 * PostCompile resolves jump labels and returns the largest code, and WriteROMTable packs type and
 * code into words in the parent table. ReportContents prints a listing and needs WriteROMTable to
 * have set the code width.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL
{
    public class MicroCoreOp
    {
        public string Name;
        public int Address;

        private int iBitWidth;

        private MicroCoreTable oParentTable;

        /// <summary>
        /// Keys are 0, 1, 2... in the order instructions were added; Compile reads the first,
        /// second-to-last and last entries by these keys.
        /// </summary>
        public Dictionary<int, MicroCoreInstruction> Instructions = new Dictionary<int, MicroCoreInstruction>();

        public MicroCoreOp(MicroCoreTable poParentTable, string psName)
        {
            this.Name = psName;
            this.oParentTable = poParentTable;
        }

        private MicroCoreInstruction AddInstruction()
        {
            MicroCoreInstruction oInstruction = new MicroCoreInstruction();

            this.Instructions.Add(this.Instructions.Count, oInstruction);

            return oInstruction;
        }

        public MicroCoreInstruction AddStateInstruction(string psState, string psLabel)
        {
            MicroCoreInstruction oInstruction = this.AddInstruction();

            oInstruction.ControlState = psState;
            oInstruction.Label = psLabel;

            return oInstruction;
        }
        public MicroCoreInstruction AddStateInstruction(string psState)
        {
            return this.AddStateInstruction(psState, "");
        }

        public MicroCoreInstruction AddJumpInstruction(string psJumpToLabel)
        {
            MicroCoreInstruction oInstruction = this.AddInstruction();

            oInstruction.JumpToLabel = psJumpToLabel;

            return oInstruction;
        }

        /// <summary>
        /// A branch takes two instructions: a status test and, right after it, a jump to the target
        /// label. The returned object is the test, which carries the optional label.
        /// </summary>
        public MicroCoreInstruction AddBranchInstruction(string psStatusBit, string psJumpToLabel, string psLabel)
        {
            MicroCoreInstruction oInstruction = this.AddInstruction();

            oInstruction.StatusBit = psStatusBit;
            oInstruction.Label = psLabel;

            MicroCoreInstruction oJump = this.AddInstruction();

            oJump.JumpToLabel = psJumpToLabel;

            return oInstruction;
        }

        public MicroCoreInstruction AddBranchInstruction(string psStatusBit, string psJumpToLabel)
        {
            return this.AddBranchInstruction(psStatusBit, psJumpToLabel, "");
        }



        // First Pass - Assign addresses of instructions.

        internal void Compile()
        {
            foreach (MicroCoreInstruction oInstruction in this.Instructions.Values)
            {
                // Each instruction's address comes from the parent table's NextAddress, which is
                // also given the instruction's label.
                oInstruction.iAddress = oParentTable.NextAddress(oInstruction.Label);

                // A status bit takes precedence over a control state. An instruction with neither,
                // such as one from AddJumpInstruction, becomes a jump (type 2).
                if (oInstruction.StatusBit != "")
                {
                    oInstruction.iStatusCode = oParentTable.StatusBitToCode(oInstruction.StatusBit);
                    oInstruction.iInstructionCode = 3;
                }
                else
                {
                    if (oInstruction.ControlState != "")
                    {
                        oInstruction.iControlCode = oParentTable.ControlStateToCode(oInstruction.ControlState);
                        oInstruction.iInstructionCode = 0;
                    }
                    else
                    {
                        oInstruction.iInstructionCode = 2;
                    }
                }
            }

            MicroCoreInstruction oLastInstructionInLastButOneClock;

            if (this.Instructions.Count > 1)
            {
                oLastInstructionInLastButOneClock = this.Instructions[this.Instructions.Count - 2];
                // A branch always appends its jump, so a status test in second-to-last place means
                // the op ends with a branch, which is rejected.
                if (oLastInstructionInLastButOneClock.iInstructionCode == 3) throw new Exception("Last Instruction of Op Code Cannot Be a Branch Statement");
            }

            // An empty op reaches this point with nothing checked and throws; a single instruction
            // skips the branch check above.
            if (Instructions.Count == 0) throw new Exception("Op Code " + this.Name + " has no instructions defined.");

            // Last Instruction

            MicroCoreInstruction oLastInstruction = this.Instructions[this.Instructions.Count - 1];

            // Marks the final step: a control instruction at the end becomes type 1, shown as CTL*
            // in the report, while a final jump keeps type 2.
            if (oLastInstruction.iInstructionCode != 2) oLastInstruction.iInstructionCode = 1;

            // Finally, grab the address of the opcode

            MicroCoreInstruction oFirstInstruction = this.Instructions[0];

            // The op's entry address is the address of its first instruction.
            Address = oFirstInstruction.iAddress;
        }

        // Sets Jump Statement and determines Bit Width of the Op Code Program Table (CONTROL / STATUS / JUMP / NOP)

        public int PostCompile()
        {
            // Example: control codes up to 5, a status code of 2 and a jump to address 12 give 12,
            // from which the code field width can be sized.
            int iMaxCode = 0;

            foreach (MicroCoreInstruction oInstruction in Instructions.Values)
            {
                if (oInstruction.iInstructionCode == 2)
                {
                    // Labels are resolved only in this pass, so any label a jump names must
                    // already have an address from a Compile call.
                    oInstruction.iJumpToAddress = oParentTable.LabelToAddress(oInstruction.JumpToLabel);
                }

                if (oInstruction.iControlCode > iMaxCode) iMaxCode = oInstruction.iControlCode;
                if (oInstruction.iStatusCode > iMaxCode) iMaxCode = oInstruction.iStatusCode;
                if (oInstruction.iJumpToAddress > iMaxCode) iMaxCode = oInstruction.iJumpToAddress;
            }

            return iMaxCode;
        }

        // Writes the information to Parent Table (actual binary Program ROM)

        public void WriteROMTable(int piBitWidth)
        {
            // Stored for ReportContents, which formats codes at this width.
            iBitWidth = piBitWidth;

            int iInstructionCode;
            int iCode;
            string sCode;
            int iCodeInt;

            foreach (MicroCoreInstruction oInstruction in Instructions.Values)
            {
                iInstructionCode = oInstruction.iInstructionCode;

                iCode = 0;

                if (iInstructionCode == 2)
                {
                    iCode = oInstruction.iJumpToAddress;
                }
                else
                {
                    if (iInstructionCode == 3) iCode = oInstruction.iStatusCode;
                    else iCode = oInstruction.iControlCode;
                }

                // Each word is the 2-bit type above a piBitWidth-bit code: a jump to 5 with width
                // 4 is 10 followed by 0101, i.e. 100101 = 37.
                sCode = Conversion.IntToBinaryString(iInstructionCode, 2) + Conversion.IntToBinaryString(iCode, piBitWidth);
                iCodeInt = Conversion.StringBinaryToInt(sCode);

                oParentTable.DefineROM(oInstruction.iAddress, iCodeInt);
            }
        }

        public string ReportContents()
        {
            string sReport = "";
            string sLine = "";
            sReport = "[" + Name + "]";
            // Addresses in binary use the width MinBitWidth gives for the last ROM index,
            // ROM.Count - 1.
            sReport = sReport.PadRight(15) + Address.ToString().PadRight(10) + Conversion.IntToBinaryString(Address, Conversion.MinBitWidth(oParentTable.ROM.Count - 1)).PadRight(10);
            sReport += "\n";

            int iInstructionCode;
            int iCode;
            string sType;
            string sState;
            string sCode;

            foreach (MicroCoreInstruction oInstruction in Instructions.Values)
            {
                iInstructionCode = oInstruction.iInstructionCode;

                iCode = 0;
                sType = "";
                sState = "";

                if (iInstructionCode == 2)
                {
                    iCode = oInstruction.iJumpToAddress;
                    sType = "JMP";
                    sState = oInstruction.JumpToLabel;
                }
                else
                {
                    if (iInstructionCode == 3)
                    {
                        iCode = oInstruction.iStatusCode;
                        sType = "CMP";
                        sState = oInstruction.StatusBit;
                    }
                    else
                    {
                        if (iInstructionCode == 0) sType = "CTL ";
                        else sType = "CTL*";
                        iCode = oInstruction.iControlCode;
                        sState = oInstruction.ControlState;
                    }
                }

                // Uses the width from the last WriteROMTable call; before that call the width is
                // 0.
                sCode = Conversion.IntToBinaryString(iCode, iBitWidth);

                // A labelled instruction gets a line of its own, with its label and address,
                // before its listing line.
                if (oInstruction.Label != "")
                {
                    sReport = sReport + oInstruction.Label + ": {" + oInstruction.iAddress.ToString() + "}\n";
                }

                sLine = "";
                sLine += oInstruction.iAddress.ToString().PadRight(10);
                sLine += Conversion.IntToBinaryString(oInstruction.iAddress, Conversion.MinBitWidth(oParentTable.ROM.Count - 1)).PadRight(10);
                sLine += sType.PadRight(10);
                sLine += sState.PadRight(20);
                sLine += iCode.ToString().PadRight(10);
                sLine += sCode.PadRight(20);

                sReport = sReport + sLine + "\n";
            }

            return sReport;
        }
    }
}

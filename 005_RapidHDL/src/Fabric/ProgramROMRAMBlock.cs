/*
 * Wraps a ProgramROMRAM component as a fabric block. The constructor compiles a ROM program file
 * and a RAM program file (placed at the RAM offset) into ProgramTables and declares the block's
 * ports. GenerateStructure then creates the inner component in the parent component, gives each
 * port a node vector and joins these to the inner component's ports. The display, trace and
 * RAM-loading methods forward to that inner component, so they need GenerateStructure to have run
 * first; oProg is null until then.
 */
using System.Collections.Generic;

namespace RapidHDL.Fabric
{
    public class ProgramROMRAMBlock : Block
    {
        //**********************************************
        // Assigned Attributes
        //**********************************************
 
        private ProgramROMRAM oProg;

        /// <summary>
        /// Both tables are compiled in the constructor and handed to the inner component in
        /// GenerateStructure.
        /// </summary>
        private ProgramTable oROMProgram;
        private ProgramTable oRAMProgram;

        private int iPCWidth = 0;
        private int iRAMOffset = 0;
        private int iRAMDepth = 0;
        private int iConstWidth = 0;

        public ProgramROMRAMBlock(string psName, MicroCoreTable poOpTable, string psROMFilePath, string psRAMFilePath, int piRAMOffset, int piRAMDepth, int piConstWidth)
            : base(psName, "PROG_RAM")
        {
            iRAMOffset = piRAMOffset;
            iRAMDepth = piRAMDepth;
            iConstWidth = piConstWidth;

            // Create the Program Tables

            oROMProgram = new ProgramTable(poOpTable);
            oROMProgram.CompileFileToROM(psROMFilePath);

            oRAMProgram = new ProgramTable(poOpTable, piRAMOffset);
            oRAMProgram.CompileFileToRAM(psRAMFilePath);

            // The PC must reach the last RAM word, offset + depth - 1; for an offset of 256 and a
            // depth of 64 this is MinBitWidth(319). ADDRESS uses the same width.
            iPCWidth = Conversion.MinBitWidth(piRAMOffset + piRAMDepth - 1);

            this.CreateInput("PC", iPCWidth);
            this.CreateOutput("CONST", piConstWidth);
            this.CreateOutput("IR", oROMProgram.IRWidth);
            // CONST and IR exist both as outputs (the fetched instruction) and as inputs (data
            // written into program RAM); the Inputs and Outputs collections keep the two apart.
            this.CreateInput("CONST", piConstWidth);
            this.CreateInput("IR", oROMProgram.IRWidth);
            this.CreateInput("ADDRESS", iPCWidth);

            // PROGRAM drives the RAM write enable, which also switches the RAM address from PC to
            // ADDRESS inside ProgramROMRAM.
            this.CreateControlInput("PROGRAM");
        }

        //**********************************************
        // Structure
        //**********************************************
        internal override void GenerateStructure()
        {
            this.oProg = new ProgramROMRAM(this.ParentComponent, this.Name + "_prog_rom_ram", oROMProgram, oRAMProgram, iRAMOffset, iRAMDepth, iConstWidth, this.Clock);

            // Each port gets a vector in the parent component, named with the block's name as a
            // prefix (a block named p gives p_pc), and that vector is linked to the port.
            NodeVector PC = this.ParentComponent.CreateNodeVector(this.Name + "_pc", this.Inputs["PC"].Width);
            this.Inputs["PC"].LinkNodeVector(PC);

            NodeVector CONST = this.ParentComponent.CreateNodeVector(this.Name + "_const", this.Outputs["CONST"].Width);
            this.Outputs["CONST"].LinkNodeVector(CONST);

            NodeVector IR = this.ParentComponent.CreateNodeVector(this.Name + "_ir", this.Outputs["IR"].Width);
            this.Outputs["IR"].LinkNodeVector(IR);

            // Inputs

            NodeVector CONST_IN = this.ParentComponent.CreateNodeVector(this.Name + "_const_in", this.iConstWidth);
            this.Inputs["CONST"].LinkNodeVector(CONST_IN);

            NodeVector IR_IN = this.ParentComponent.CreateNodeVector(this.Name + "_ir_in", this.oRAMProgram.IRWidth);
            this.Inputs["IR"].LinkNodeVector(IR_IN);

            NodeVector PROG = this.ParentComponent.CreateNodeVector(this.Name + "_prog", 1);
            this.ControlInputs["PROGRAM"].LinkNodeVector(PROG);

            NodeVector ADDRESS = this.ParentComponent.CreateNodeVector(this.Name + "_addr", iPCWidth);
            this.Inputs["ADDRESS"].LinkNodeVector(ADDRESS);

            // PC and the two outputs are joined through the ports' linked vectors. The write-side
            // inputs are joined to the local vectors created above, which were linked in the same
            // way.
            this.oProg.I_PC.Join(this.Inputs["PC"].NodeVector);
            this.oProg.O_CONST.Join(this.Outputs["CONST"].NodeVector);
            this.oProg.O_IR.Join(this.Outputs["IR"].NodeVector);

            this.oProg.I_ADDRESS.Join(ADDRESS);
            this.oProg.I_WRITE_DATA_CONST.Join(CONST_IN);
            this.oProg.I_WRITE_DATA_IR.Join(IR_IN);
            this.oProg.I_WRITE.Join(PROG);

        }

        public override void AddSignalViews()
        {
            this.oProg.AddSignalViews();
        }
        public void SignalDisplay(HardwareScript poScript, int piClockTime)
        {
            this.oProg.SignalDisplay(poScript, piClockTime);
        }
        //**********************************************
        // Return Results
        //**********************************************

        public string GetProgramText()
        {
            return oProg.FileText;
        }
        public Dictionary<int, int> GetProgramAddressToLine()
        {
            return oProg.AddressToLine;
        }
        public List<int> GetBreakpoints()
        {
            return oProg.Breakpoints;
        }

        // This copies the program from RAM to the FPGA.

        public void LoadRAMProgram()
        {
            oProg.LoadRAMProgram();
        }
    }
}

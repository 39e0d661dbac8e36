/*
 * Builds an instruction store in which addresses below a RAM start address are read from a fixed
 * program ROM, and addresses from that start upward come from a writeable RAM. A comparator on the
 * PC picks which source drives the instruction (IR) and constant outputs. The same RAM is written
 * through the WRITE, ADDRESS and data inputs, with the start address subtracted to form the RAM's
 * own address. GenerateStructure also merges the ROM and RAM program text, line map and
 * breakpoints for debugging, and prepares the FPGA commands that WriteRAMToFPGA sends to load the
 * RAM program.
 */
using System;
using System.Collections.Generic;


namespace RapidHDL
{
    public class ProgramROMRAM : Component
    {
        public NodeVector O_IR;
        public NodeVector O_CONST;

        public NodeVector I_PC;

        public NodeVector I_WRITE_DATA_CONST;
        public NodeVector I_WRITE_DATA_IR;
        public NodeVector I_ADDRESS;
        public NodeVector I_WRITE;

        private ProgramTable oROMProgram;
        private ProgramTable oRAMProgram;
        private ClockComponent oClockComponet;
        private FPGABlock oFPGARAM;


        /// <summary>
        /// These four vectors are set only in GenerateStructure, so AddSignalViews needs that call
        /// to have run.
        /// </summary>
        private NodeVector nvSelect;

        private NodeVector nvRAMAddress;
        private NodeVector nvRAMIR;
        private NodeVector nvRAMConst;

        private int iPCWidth = 0;
        private int iRAMStartAddress = 0;
        private int iRAMDepth = 0;
        private int iConstWidth = 0;

        // This is used to trace the program steps.

        private string sFileText = "";
        /// <summary>
        /// Maps program addresses to lines of the merged text in sFileText, with the ROM lines
        /// first.
        /// </summary>
        private Dictionary<int, int> dicAddressToLine = new Dictionary<int, int>();
        private List<int> lBreakpoints = new List<int>();

        public ProgramROMRAM(Component poParentComponent, string psName, ProgramTable poROMProgramTable, ProgramTable poRAMProgramTable, int piRAMStartAddress, int piRAMDepth, int piConstWidth, ClockComponent poClock)
            : base(poParentComponent, psName)
        {
            this.oROMProgram = poROMProgramTable;

            O_IR = this.CreateNodeVector("IR_O", this.oROMProgram.IRWidth);
            O_CONST = this.CreateNodeVector("CONST_O", piConstWidth);

            // Sized for the highest RAM address, start + depth - 1, so the PC reaches every RAM
            // word.
            iPCWidth = Conversion.MinBitWidth(piRAMStartAddress + piRAMDepth - 1);

            I_PC = this.CreateNodeVector("PC_I", iPCWidth);

            I_WRITE_DATA_CONST = this.CreateNodeVector("WRITE_DATA_CONST_I", piConstWidth);
            I_WRITE_DATA_IR = this.CreateNodeVector("WRITE_DATA_IR_I", this.oROMProgram.IRWidth);

            I_ADDRESS = this.CreateNodeVector("ADDRESS_I", iPCWidth);
            this.iRAMStartAddress = piRAMStartAddress;
            this.iRAMDepth = piRAMDepth;
            this.iConstWidth = piConstWidth;

            I_WRITE = this.CreateNodeVector("WRITE_I", 1);

            this.oClockComponet = poClock;
            this.oRAMProgram = poRAMProgramTable;

        }

        public override void GenerateStructure()
        {
            ProgramROM oROM = new ProgramROM(this, "program_rom", this.oROMProgram);

            // Each RAM word holds one instruction: the constant in the low iConstWidth bits and
            // the IR in the bits above.
            RAM oRAM = new RAM(this, "program_ram", this.oClockComponet, this.oROMProgram.IRWidth + this.iConstWidth, this.iRAMDepth, true);

            Mux oIRMux = new Mux(this, "ir_mux", this.oROMProgram.IRWidth, 2);
            Mux oConstMux = new Mux(this, "const_mux", this.iConstWidth, 2);

            // Compare I_PC >= RAMSTART

            CompareGreaterEqual oCompare = new CompareGreaterEqual(this, "ram_sel", this.iPCWidth, this.iPCWidth);

            // Select the ROM or RAM

            oRAM.I_READ.Join(1);

            // The compare output is 1 when PC >= start, which picks mux input 1 (RAM). With a
            // start of 256, PC 300 reads from RAM and PC 10 reads from ROM.
            oCompare.InputNodesA.Join(I_PC);
            oCompare.InputNodesB.Join(iRAMStartAddress);
            oIRMux.SelectNodes.Join(oCompare.Output);
            nvSelect = oCompare.Output;

            oConstMux.SelectNodes.Join(oCompare.Output);

            // IR

            oIRMux.InputNodes[0].Join(oROM.O_IR);

            NodeVector nvROMConst = this.CreateNodeVector("rom_const", iConstWidth);
            // The ROM constant is zero-extended when it is narrower than iConstWidth, so both mux
            // inputs have the same width; otherwise it is joined directly.
            if (nvROMConst.Width <= oROM.O_CONST.Width)
            {
                nvROMConst.Join(oROM.O_CONST);
            }
            else
            {
                nvROMConst[0, oROM.O_CONST.Width - 1].Join(oROM.O_CONST);
                nvROMConst[oROM.O_CONST.Width, nvROMConst.Width - 1].Join(0);
            }
            // CONST

            oConstMux.InputNodes[0].Join(nvROMConst);

            // Example with an 8-bit constant and a 16-bit IR: bits 0-7 feed the constant mux and
            // bits 8-23 feed the IR mux.
            oIRMux.InputNodes[1].Join(oRAM.O_DATA[iConstWidth, iConstWidth + oROMProgram.IRWidth - 1]);
            oConstMux.InputNodes[1].Join(oRAM.O_DATA[0, iConstWidth - 1]);

            // Program ROM

            oROM.I_PC.Join(I_PC);

            // Program RAM

            // Load Program RAM.  Must be loaded at the right place, i.e. - with an offset of RAM start address...

            oRAM.I_WRITE.Join(I_WRITE);

            oRAM.I_DATA[0, iConstWidth - 1].Join(I_WRITE_DATA_CONST);
            oRAM.I_DATA[iConstWidth, iConstWidth + oROMProgram.IRWidth - 1].Join(I_WRITE_DATA_IR);

            Mux oWriteMux = new Mux(this, "addr_mux", iPCWidth, 2);
            // While WRITE is 1, the RAM is addressed from ADDRESS instead of the PC, so
            // programming and fetching share the one address port.
            oWriteMux.SelectNodes.Join(I_WRITE);
            oWriteMux.InputNodes[0].Join(I_PC);
            oWriteMux.InputNodes[1].Join(I_ADDRESS);

            // Subtracting the start address maps program addresses onto RAM indices: with a start
            // of 256, address 300 becomes RAM word 44.
            ALUComponent oSub = new ALUComponent(this, "sub_offset", ALUType.Subtract, iPCWidth);
            oSub.I_A.Join(oWriteMux.OutputNodes);
            oSub.I_B.Join(iRAMStartAddress);

            oRAM.I_ADDRESS.Join(oSub.O_A);
            oRAM.I_ENABLE.Join(1);

            nvRAMAddress = oSub.O_A;
            nvRAMIR = oIRMux.InputNodes[1];
            nvRAMConst = oConstMux.InputNodes[1];

            // Outputs

            this.O_IR.Join(oIRMux.OutputNodes);
            this.O_CONST.Join(oConstMux.OutputNodes);

            // Add in Program Traces

            UpdateProgramTrace(this.oROMProgram);
            // ROM first, then RAM: the RAM's line numbers are shifted past the ROM text already
            // stored.
            UpdateProgramTrace(this.oRAMProgram);

            // Add RAM to FPGA Structs

            RegisterRAM(this.oRAMProgram);

        }

        // Add Signal Views Manually

        public void AddSignalViews()
        {
            this.ParentComponent.RapidHardware.SystemInterface.AddSignalView(this.Name + "_RAM_SEL", nvSelect);
            this.ParentComponent.RapidHardware.SystemInterface.AddSignalView(this.Name + "_RAM_ADDR", nvRAMAddress);
            this.ParentComponent.RapidHardware.SystemInterface.AddSignalView(this.Name + "_RAM_IR", nvRAMIR);
            this.ParentComponent.RapidHardware.SystemInterface.AddSignalView(this.Name + "_RAM_CONST", nvRAMConst);
        }
        public void SignalDisplay(HardwareScript poScript, int piClockTime)
        {
            // Reads the views by the names AddSignalViews registered, so both methods must use the
            // same suffixes.
            poScript.SignalView(piClockTime, this.Name + "_RAM_SEL");
            poScript.SignalView(piClockTime, this.Name + "_RAM_ADDR", SignalFormat.Unsigned);
            poScript.SignalView(piClockTime, this.Name + "_RAM_IR", SignalFormat.Unsigned);
            poScript.SignalView(piClockTime, this.Name + "_RAM_CONST", SignalFormat.Unsigned);
        }

        // Structure to Support Program Debugging

        private void UpdateProgramTrace(ProgramTable oProgram)
        {
            int iOffset = Utility.Count(sFileText, "\n");
            int iLine;

            foreach (int iAddress in oProgram.AddressToLine.Keys)
            {
                iLine = oProgram.AddressToLine[iAddress];

                iLine = iLine + iOffset;

                // Dictionary.Add throws on a repeated address, so the ROM and RAM tables must not
                // share addresses, and the trace can only be built once.
                dicAddressToLine.Add(iAddress, iLine);
            }

            // File Text

            sFileText += oProgram.FileText;

            // Breakpoints

            foreach (int iAddresss in oProgram.Breakpoints)
            {
                this.lBreakpoints.Add(iAddresss);
            }
        }

        private void RegisterRAM(ProgramTable poRAMProgram)
        {
            oFPGARAM = new FPGABlock();

            int iIR;
            int iConstant;

            // Each RAM entry becomes a load of the IR and constant followed by a write at its
            // address; the block is kept for WriteRAMToFPGA rather than sent now. Every key of
            // ProgramRAMIR must also be present in ProgramRAMConstant.
            foreach (int iAdress in poRAMProgram.ProgramRAMIR.Keys)
            {
                iIR = poRAMProgram.ProgramRAMIR[iAdress];
                iConstant = poRAMProgram.ProgramRAMConstant[iAdress];

                oFPGARAM.LoadA(iIR);
                oFPGARAM.LoadB(iConstant);
                oFPGARAM.WriteProgRAM(iAdress);
            }
        }

        public bool WriteRAMToFPGA()
        {
            // The board is reset and its clock runs while the prepared RAM writes are posted, then
            // the clock is stopped; a single-entry block is posted afterwards.
            base.ParentComponent.RapidHardware.FPGAInterface.Reset();
            base.ParentComponent.RapidHardware.FPGAInterface.StartClock();

            IOInterface.PostFPGA(this.oFPGARAM);

            base.ParentComponent.RapidHardware.FPGAInterface.StopClock();

            FPGABlock oReset = new FPGABlock();
            oReset.AddEntry(0, 61, 0, true);
            IOInterface.PostFPGA(oReset);

            return true;
        }

        public void LoadRAMProgram()
        {
            // Needs GenerateStructure to have run, since oFPGARAM is created in RegisterRAM.
            WriteRAMToFPGA();
        }
        //**********************************************
        // Accessors
        //**********************************************

        public Dictionary<int, int> AddressToLine
        {
            get
            {
                return dicAddressToLine;
            }
        }
        public string FileText
        {
            get
            {
                return sFileText;
            }
        }
        public List<int> Breakpoints
        {
            get
            {
                return lBreakpoints;
            }
        }
    }
}

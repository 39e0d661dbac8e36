/*
 * Builds a small register-and-stack processor inside ContainerBlock. DefineFabric creates the
 * registers, ALUs, stack RAM, comparator, microcode core and program store, and wires the paths
 * that never change. DefineControlStates then adds the named states that the microcode in
 * QuickFabricTable steps through, each with its own joins and latch activations. A 64-bit external
 * word from EQI is split into QI and QT, and QO is packed into the 42-bit EQO output. The other
 * public methods forward signal views, trace data, RAM loading and breakpoints to the core and
 * program blocks, so DefineFabric must run first.
 */
using System.Collections.Generic;
using RapidHDL;
using RapidHDL.Fabric;
using _MicroFabric;

namespace MicroFabric
{
    public class QuickFabric : FabricComponent
    {
        /// <summary>
        /// PC and PC_INC below take their size from iPCWidth, so PC stays as wide as the PC input
        /// of PROG.
        /// </summary>
        int iPCWidth;
        int iConstWidth;
        int iIRWidth;

        /// <summary>
        /// These are set only in DefineFabric and stay null until it runs. The signal, program and
        /// op-code methods below all go through them.
        /// </summary>
        MicroCoreBlock oMicroCore;
        ProgramROMRAMBlock oProgram;
        MicroCoreTable oCoreTable;
        


        public QuickFabric(Component poParentComponent, string psName, ClockComponent poClock, NodeVector pnvReset)
            : base(poParentComponent, psName, poClock, pnvReset)
        {
            
        }

        public override void DefineFabric()
        {

            // The widths must match the two split points below. EQI's 64 bits equal the E_IN
            // breakout total 32+24+6+1+1, and EQO's 42 bits equal the E_OUT combine total
            // 32+2+6+1+1.
            ContainerBlock.CreateExternalBusInput("EQI", 64);
            ContainerBlock.CreateExternalBusOutput("EQO", 42);
            
            
            ContainerBlock.CreateRegister("A",32,true);
            ContainerBlock.CreateRegister("B",32,true);
            ContainerBlock.CreateALU("ADD",ALUType.Add,32);
            ContainerBlock.CreateALU("AND",ALUType.AndMask,32);
            // SR is fed from the EQ comparator at all times, but only the COMP_* states latch it.
            // It therefore holds the last comparison result, which the EQ status output exposes to
            // microcode branches such as BEQ.
            ContainerBlock.CreateRegister("SR",1,true);
            ContainerBlock.CreateLogicBlock("EQ","IN1<32> = IN2<32>");
            ContainerBlock.Join("EQ","OUT","SR","IN");
            ContainerBlock.CreateStatusOutput("EQ","SR","OUT");
            ContainerBlock.CreateRAM("STACK",32,12,true);
            // SP addresses STACK and feeds both SP_INC and SP_DEC. A push writes at the current SP
            // and then increments it, while a pull decrements SP before reading. SP is 6 bits
            // wide, so it holds values 0 to 63.
            ContainerBlock.CreateRegister("SP",6,true);
            ContainerBlock.CreateALU("SP_INC",ALUType.Inc,6);
            ContainerBlock.CreateALU("SP_DEC",ALUType.Dec,6);
            ContainerBlock.Join("SP","OUT","STACK","ADDRESS");
            ContainerBlock.Join("SP","OUT","SP_INC","IN1");
            ContainerBlock.Join("SP","OUT","SP_DEC","IN1");

            string sROMProgramFile = "001_MicroFabric/extras/quick_rom.rasm";
            string sRAMProgramFile = "001_MicroFabric/extras/quick_ram.rasm";
  
            // The core and the program store both receive this same table, so it must exist before
            // either of them is created. Its op names are also what GetOpCodes returns.
            oCoreTable = new QuickFabricTable();
            oMicroCore = ContainerBlock.CreateMicroCore("CORE", oCoreTable);
  
            oProgram = ContainerBlock.CreateProgramROMRAM("PROG", oCoreTable, sROMProgramFile, sRAMProgramFile, 100, 50, 32);

            // These are read after PROG is built, because CreateProgramROMRAM decides the port
            // widths.
            iPCWidth = oProgram.Inputs["PC"].Width;
            iConstWidth = oProgram.Outputs["CONST"].Width;
            iIRWidth = oProgram.Outputs["IR"].Width;

            ContainerBlock.CreateRegister("C", 32, true);
            ContainerBlock.CreateRegister("PC",iPCWidth, true);
            ContainerBlock.CreateALU("PC_INC",ALUType.Inc, iPCWidth);

            // C always sees PROG's CONST output but latches only in the PC_INC state, on the same
            // edge as PC. It therefore captures the constant for the PC value from before the
            // increment.
            ContainerBlock.Join("PROG","CONST","C","IN");
            
            ContainerBlock.Join("PC", "OUT", "PC_INC", "IN1");
            ContainerBlock.Join("PROG", "IR", "CORE", "IR");
            
            ContainerBlock.Join("PC", "OUT", "PROG", "PC");
            

            ContainerBlock.CreateConstant("ZERO", 0, 32);
            ContainerBlock.CreateConstant("ZERO_BIT", 0, 1);
            ContainerBlock.CreateConstant("ONE_BIT", 1, 1);

            ContainerBlock.CreateRegister("QI", 32, true);
            ContainerBlock.CreateRegister("QT",6, true);
            ContainerBlock.CreateRegister("QO", 32, true);
            // E_OUT places QO in its first 32-bit field and zeros in the next three fields before
            // driving EQO.
            ContainerBlock.CreateCombine("E_OUT", new int[] { 32, 2, 6, 1, 1 });
            ContainerBlock.Join("E_OUT", "OUT", "EQO", "IN");
            ContainerBlock.Join("QO", "OUT", "E_OUT", "IN1");
            ContainerBlock.Join("ZERO", "OUT", "E_OUT", "IN2");
            ContainerBlock.Join("ZERO", "OUT", "E_OUT", "IN3");
            ContainerBlock.Join("ZERO_BIT", "OUT", "E_OUT", "IN4");


            // E_IN splits the 64-bit EQI word. Only OUT1 (32 bits, into QI) and OUT3 (6 bits, into
            // QT) are taken, and both registers latch only in the EQI_READ state.
            ContainerBlock.CreateBreakout("E_IN", new int[] { 32, 24, 6, 1, 1 });
            ContainerBlock.Join("EQI", "OUT", "E_IN", "IN");
            ContainerBlock.Join("E_IN", "OUT1", "QI", "IN");
            ContainerBlock.Join("E_IN", "OUT3", "QT", "IN");

            // QT is widened to 32 bits so that COMP_QT_C can compare it with the 32-bit C through
            // the same EQ block.
            ContainerBlock.CreateResize("QT_32", 6, 32); 
            ContainerBlock.Join("QT", "OUT", "QT_32", "IN");

            // These fixed joins drive PROG's IR, CONST and ADDRESS ports from A, B and QI. Those
            // are the values on the ports whenever the PROGRAM state activates PROG's PROGRAM
            // control.
            ContainerBlock.Join("A", "OUT", "PROG", "IR");
            ContainerBlock.Join("B", "OUT", "PROG", "CONST");
            ContainerBlock.Join("QI", "OUT", "PROG", "ADDRESS");


            // This call comes last because the states join and latch blocks by name, and every
            // block they name is created above.
            DefineControlStates();

        }


        /// <summary>
        /// Each state is selected by name from the microcode table. Its Join calls route a source
        /// into an input only while that state is active. This is how A.IN can be fed from C,
        /// STACK, QI, ADD or AND, and EQ can compare three different operand pairs. A state with no
        /// calls, such as NOP, changes nothing.
        /// </summary>
        public void DefineControlStates()
        {
            ControlState csState;
            
            // NOP
            csState = ContainerBlock.CreateControlState("NOP");
            
            // LOAD A
            csState = ContainerBlock.CreateControlState("LOAD_A_C");
            csState.Join("C", "OUT", "A", "IN");
            csState.Activate("A", "LATCH");
            
            //LOAD B
            csState = ContainerBlock.CreateControlState("LOAD_B_C");
            csState.Join("C", "OUT", "B", "IN");
            csState.Activate("B", "LATCH");

            //PUSH A
            csState = ContainerBlock.CreateControlState("PUSH_A");
            // This writes A into the slot SP currently addresses, and the PUSH_A op follows it
            // with SP_INC. Example: two pushes starting from SP = 0 leave the values in slots 0
            // and 1, with SP = 2.
            csState.Join("A", "OUT", "STACK", "DATA_IN");
            csState.Activate("STACK", "WRITE");

            //PULL A
            csState = ContainerBlock.CreateControlState("PULL_A");
            // This reads the slot SP addresses. The PULL_A op decrements SP first, so starting
            // from SP = 2 it reads slot 1, the last value pushed.
            csState.Join("STACK", "DATA_OUT", "A", "IN");
            csState.Activate("A", "LATCH");

            //PUSH B
            csState = ContainerBlock.CreateControlState("PUSH_B");
            csState.Join("B", "OUT", "STACK", "DATA_IN");
            csState.Activate("STACK", "WRITE");

            //PULL B
            csState = ContainerBlock.CreateControlState("PULL_B");
            csState.Join("STACK", "DATA_OUT", "B", "IN");
            csState.Activate("B", "LATCH");

            // LOAD_A_QI
            csState = ContainerBlock.CreateControlState("LOAD_A_QI");
            csState.Join("QI", "OUT", "A", "IN");
            csState.Activate("A", "LATCH");

            // LOAD_QO_A
            csState = ContainerBlock.CreateControlState("LOAD_QO_A");
            csState.Join("A", "OUT", "QO", "IN");
            csState.Activate("QO", "LATCH");

            // PC_INC
            csState = ContainerBlock.CreateControlState("PC_INC");
            // This latches PC from PC_INC and C from CONST on the same edge.
            csState.Join("PC_INC", "OUT", "PC", "IN");
            csState.Activate("PC", "LATCH");
            csState.Activate("C", "LATCH");

            // PC_JUMP
            csState = ContainerBlock.CreateControlState("PC_JUMP");
            // The jump target is whatever C last captured during a PC_INC.
            csState.Join("C", "OUT", "PC", "IN");
            csState.Activate("PC", "LATCH");

            // EQI_READ
            csState = ContainerBlock.CreateControlState("EQI_READ");
            // QI and QT take their E_IN fields in the same cycle that EQI's READ control is
            // asserted.
            csState.Activate("QI", "LATCH");
            csState.Activate("QT", "LATCH");
            csState.Activate("EQI", "READ");

            // COMP_A_C
            csState = ContainerBlock.CreateControlState("COMP_A_C");
            csState.Join("A", "OUT", "EQ", "IN1");
            csState.Join("C", "OUT", "EQ", "IN2");
            csState.Activate("SR", "LATCH");

            // COMP_A_B
            csState = ContainerBlock.CreateControlState("COMP_A_B");
            csState.Join("A", "OUT", "EQ", "IN1");
            csState.Join("B", "OUT", "EQ", "IN2");
            csState.Activate("SR", "LATCH");

            //ADD_A_C
            csState = ContainerBlock.CreateControlState("ADD_A_C");
            csState.Join("A", "OUT", "ADD", "IN1");
            csState.Join("C", "OUT", "ADD", "IN2");
            csState.Join("ADD", "OUT", "A", "IN");
            csState.Activate("A", "LATCH");

            //ADD_A_B
            csState = ContainerBlock.CreateControlState("ADD_A_B");
            csState.Join("A", "OUT", "ADD", "IN1");
            csState.Join("B", "OUT", "ADD", "IN2");
            csState.Join("ADD", "OUT", "A", "IN");
            csState.Activate("A", "LATCH");

            //EQO_POST
            csState = ContainerBlock.CreateControlState("EQO_POST");
            // This only latches EQO. The word sent is E_OUT's, and its payload is QO, so LOAD_QO_A
            // must run beforehand to send A.
            csState.Activate("EQO", "LATCH");

            //SP_INC
            csState = ContainerBlock.CreateControlState("SP_INC");
            csState.Join("SP_INC", "OUT", "SP", "IN");
            csState.Activate("SP", "LATCH");

            //SP_DEC
            csState = ContainerBlock.CreateControlState("SP_DEC");
            csState.Join("SP_DEC", "OUT", "SP", "IN");
            csState.Activate("SP", "LATCH");

            //A_AND_B
            csState = ContainerBlock.CreateControlState("A_AND_B");
            // Reads A and B into AND and latches AND's output into A.
            csState.Join("A", "OUT", "AND", "IN1");
            csState.Join("B", "OUT", "AND", "IN2");
            csState.Join("AND", "OUT", "A", "IN");
            csState.Activate("A", "LATCH");

            //PROGRAM
            csState = ContainerBlock.CreateControlState("PROGRAM");
            csState.Activate("PROG", "PROGRAM");

            //COMP_QT_C
            csState = ContainerBlock.CreateControlState("COMP_QT_C");
            // This compares the widened QT with C. A match sets SR to 1, so a following BEQ takes
            // its jump.
            csState.Join("QT_32","OUT","EQ","IN1");
            csState.Join("C","OUT","EQ","IN2");
            csState.Activate("SR","LATCH");
        }

        public void AddSignalViews()
        {
            ContainerBlock.AddSignalView("A", "OUT", SignalFormat.Hex);
            ContainerBlock.AddSignalView("B", "OUT", SignalFormat.Hex);
            ContainerBlock.AddSignalView("SR", "OUT"); 
            ContainerBlock.AddSignalView("C", "OUT", SignalFormat.Hex);
            ContainerBlock.AddSignalView("PROG","IR", SignalFormat.Hex);
            ContainerBlock.AddSignalView("PC", "OUT",SignalFormat.Hex);
            ContainerBlock.AddSignalView("QI", "OUT", SignalFormat.Hex);
            ContainerBlock.AddSignalView("QO", "OUT", SignalFormat.Hex);
            ContainerBlock.AddSignalView("SP", "OUT", SignalFormat.Hex);
            ContainerBlock.AddSignalView("QT", "OUT", SignalFormat.Hex);

            ContainerBlock.AddSignalView("EQI", "OUT");
            ContainerBlock.AddSignalView("EQI", "READY");
            
            // The core and program blocks add their views after the fabric's own, and
            // SignalDisplay delegates in the same order.
            oMicroCore.AddSignalViews();
            oProgram.AddSignalViews();
        }



        /// <summary>
        /// ToplevelHardware's script loop calls this once per clock time, and it passes the same
        /// piClockTime to the container, the core and the program store.
        /// </summary>
        public void SignalDisplay(HardwareScript poScript, int piClockTime)
        {
            ContainerBlock.SignalDisplay(poScript, piClockTime);
            
            oMicroCore.SignalDisplay(poScript, piClockTime);
            oProgram.SignalDisplay(poScript, piClockTime);
        }

        public string GetProgramText()
        {
            return oProgram.GetProgramText();
        }

        public Dictionary<int, int> GetProgramAddressToLine()
        {
            return oProgram.GetProgramAddressToLine();
        }
        
        public void LoadRAMProgram()
        {
            oProgram.LoadRAMProgram();
        }

        /// <summary>
        /// This copies the op table's key names into a new list, so callers can change the list
        /// without touching the table.
        /// </summary>
        public List<string> GetOpCodes()
        {
            List<string> opCodes = new List<string>();

            foreach (string opCode in oCoreTable.Ops.Keys)
            {
                opCodes.Add(opCode);
            }
            
            return opCodes;
        }

        public List<int> GetBreakpoints()
        {
            return oProgram.GetBreakpoints();
        }

    }
}

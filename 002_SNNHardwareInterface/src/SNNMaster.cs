/*
 * Builds a small microcoded processor in RapidHDL fabric, all wired inside DefineFabric:
 * registers, a stack RAM, a neuron-state RAM, ALUs, a 3-bit status register and external buses for
 * memory requests and events. Permanent wires are joined once on the container. Every other path
 * is a named control state that joins sources to a register input and activates LATCH, READ or
 * WRITE, so each state is one micro-operation. Helper methods build families of these states from
 * naming patterns such as LOAD_dest_src. DefineFabric must run before the signal-view, display and
 * program accessors, because they use the microcore, program and table fields it assigns.
 */
using RapidHDL;
using RapidHDL.Fabric;
using System;
using System.Collections.Generic;
namespace SNNHardwareInterface
{
    /// <summary>
    /// Plain holder for a neuron index, an input index and a potentiation flag. Its fields carry no
    /// checks, so any int values are accepted.
    /// </summary>
    public class Synapse {
      public int Neuron;
      public int Input;
      public bool Potentiated;
    }
    public class SNNMaster : FabricComponent
    {
        /// <summary>
        /// These widths are read back from the PROG block once it exists. DefineFabric sizes the PC
        /// register, PC_INC and the C padding from them, so they mean something only after that
        /// call.
        /// </summary>
        private int iPCWidth;
        private int iConstWidth;
        private int iIRWidth;

        /// <summary>
        /// Assigned only in DefineFabric. AddSignalViews, SignalDisplay, GetOpCodes and the program
        /// accessors dereference these, so calling those before DefineFabric hits a null reference.
        /// </summary>
        private MicroCoreBlock oMicroCore;
        private ProgramROMRAMBlock oProgram;
        private MicroCoreTable oTable;

        // -------------------------------------------------------------------------
        // Constructor
        // -------------------------------------------------------------------------
        public SNNMaster(Component poParentComponent, string psName, ClockComponent poClock, NodeVector pnvReset)
           : base(poParentComponent, psName, poClock, pnvReset)
        {
           
        }

        /// <summary>
        /// Creates blocks, then permanent joins, then control states. The order matters: joins name
        /// blocks by string, and ShiftInstruction tests which shifter blocks already exist.
        /// </summary>
        public override void DefineFabric()
        {
            // Both program files ship in 002_SNNHardwareInterface/asm/ and, like the settings'
            // folders, are found from the working folder (the checkout).
            const string LROMFile = "002_SNNHardwareInterface/asm/ROM.rasm";
            const string LRAMFile = "002_SNNHardwareInterface/asm/SNN.rasm";
            // -------------------------------------------------------------------------
            // Existence
            // -------------------------------------------------------------------------
            oTable = new SNNCore();

            ContainerBlock.CreateConstant("ZERO_BIT", 0, 1);
            ContainerBlock.CreateConstant("ONE_BIT", 1, 1);

            // Each bus width must equal the sum of its Combine or Breakout fields below. EQI 64 =
            // 32+24+6+1+1 into E_IN, EQO 42 = 32+2+6+1+1 from E_OUT, MEMQI 42 = 32+2+6+2 into
            // MEM_READ, and MEMQO 64 = 32+24+6+1+1 from MEM_OUT.
            ContainerBlock.CreateExternalBusInput("EQI", 64);
            ContainerBlock.CreateExternalBusOutput("EQO", 42);
            ContainerBlock.CreateExternalBusInput("MEMQI", 42);
            ContainerBlock.CreateExternalBusOutput("MEMQO", 64);

            oMicroCore = ContainerBlock.CreateMicroCore("CORE", oTable);

            // Takes both program files from the constants above. Its PC input and CONST/IR outputs
            // determine the widths read just below.
            oProgram = ContainerBlock.CreateProgramROMRAM("PROG", oTable, LRAMFile, LROMFile, 700, 10, 32);
            
            // Read back after creation, so the core follows whatever widths the program block
            // chose rather than fixed numbers.
            iPCWidth = oProgram.Inputs["PC"].Width;
            iConstWidth = oProgram.Outputs["CONST"].Width;
            iIRWidth = oProgram.Outputs["IR"].Width;

            // -------------------------------------------------------------------------
            // Registers
            // -------------------------------------------------------------------------

            ContainerBlock.CreateRegister("A", 32, true);
            ContainerBlock.CreateRegister("B", 32, true);
            ContainerBlock.CreateRegister("C", 32, true);
            // PC takes the program block's address width, so it drives the PROG PC input and
            // PC_INC directly, with no resize.
            ContainerBlock.CreateRegister("PC", iPCWidth, true);
            // Three status bits, one per SR_IN field, in the order EQ, GT, REQ.
            ContainerBlock.CreateRegister("SR", 3, true);
            ContainerBlock.CreateRegister("DR", 32, true);

            // These mirror the event bus fields. EQI_READ loads QI (32), QA (24), QT (6) and QS
            // (1) from E_IN, while QO and QT drive E_OUT.
            ContainerBlock.CreateRegister("QT", 6, true);
            ContainerBlock.CreateRegister("QI", 32, true);
            ContainerBlock.CreateRegister("QO", 32, true);
            ContainerBlock.CreateRegister("QA", 24, true);
            ContainerBlock.CreateRegister("QS", 1, true);

            // SP addresses STACK and RR tags memory requests; both are 6-bit values from 0 to 63.
            ContainerBlock.CreateRegister("SP", 6, true);
            ContainerBlock.CreateRegister("RR", 6, true);

            // MC is the 7-bit memory wait counter (0 to 127) and ME the one-bit memory error flag;
            // MEM_RESET clears both.
            ContainerBlock.CreateRegister("MC", 7, true);
            ContainerBlock.CreateRegister("ME", 1, true);

            // NA addresses the NEURONS RAM. NL, NT and NC together make up one 36-bit neuron word
            // (8 + 14 + 14).
            ContainerBlock.CreateRegister("NA", 7, true);
            ContainerBlock.CreateRegister("NC", 14, true);
            ContainerBlock.CreateRegister("NT", 14, true);
            ContainerBlock.CreateRegister("NL", 8, true);

            // -------------------------------------------------------------------------
            // Memories
            // -------------------------------------------------------------------------

            ContainerBlock.CreateRAM("STACK", 32, 0x3e, true);
            // STACK is 32 bits by 0x3e (62) words, fewer than the 64 that SP can address. NEURONS
            // is 36 bits by 0x65 (101) words, fewer than the 128 that the 7-bit NA can address.
            ContainerBlock.CreateRAM("NEURONS", 36, 0x65, true);

            // -------------------------------------------------------------------------
            // ALUs
            // -------------------------------------------------------------------------
            ContainerBlock.CreateALU("PC_INC",    ALUType.Inc,         iPCWidth);
            ContainerBlock.CreateALU("SP_INC",    ALUType.Inc,         6);
            ContainerBlock.CreateALU("SP_DEC",    ALUType.Dec,         6);
            ContainerBlock.CreateALU("RR_INC",    ALUType.Inc,         6);

            ContainerBlock.CreateALU("ADD",       ALUType.Add,               32);
            ContainerBlock.CreateALU("SUB",       ALUType.Subtract,          32);
            ContainerBlock.CreateALU("AND",       ALUType.AndMask,               32);
            ContainerBlock.CreateALU("OR",        ALUType.OrMask,                32);

            // -------------------------------------------------------------------------
            // Miscellaneous blocks
            // -------------------------------------------------------------------------

            ContainerBlock.CreateConstant("ZERO", 0, 32);
            // QT and QA are widened to 32 bits so they can feed the 32-bit comparators (COMP_QT_C)
            // and the A register (LOAD_A_QA).
            ContainerBlock.CreateResize("PAD_QT", 6, 32);
            ContainerBlock.Join("QT", "OUT", "PAD_QT", "IN");

            ContainerBlock.CreateResize("QA_OUT", 24, 32);
            ContainerBlock.Join("QA", "OUT", "QA_OUT", "IN");

            // EQ and GT get inputs only inside states that call Compare. REQ is different: its
            // inputs are joined permanently to RR and the returned tag.
            ContainerBlock.CreateLogicBlock("EQ", "IN1<32> = IN2<32>");
            ContainerBlock.CreateLogicBlock("GT", "IN1<32> > IN2<32>");
            ContainerBlock.CreateLogicBlock("REQ", "IN1<6> = IN2<6>");

            // Fixed-distance shifters. ShiftInstruction makes states only for names that exist
            // here; for example, LSL8 and LSR8 both exist, so width "8" yields two states.
            ContainerBlock.CreateALU("LSR8", ALUType.ShiftRightLogical, 32, 8);    // a,b
            ContainerBlock.CreateALU("LSR17", ALUType.ShiftRightLogical, 32, 17);  // a
            ContainerBlock.CreateALU("LSL8", ALUType.ShiftLeftLogical, 32, 8);     // b

            ContainerBlock.CreateALU("LSL14",  ALUType.ShiftLeftLogical, 32, 14);  // b

            ContainerBlock.CreateALU("LSR20", ALUType.ShiftRightLogical, 32, 20);    // a

            // -------------------------------------------------------------------------
            // Status register circuit
            // -------------------------------------------------------------------------
            ContainerBlock.CreateCombine("SR_IN", 1, 1, 1);
            ContainerBlock.CreateBreakout("SR_OUT", 1, 1, 1);
           
            // SR loads from the three comparator outputs and is read back bit by bit. Because SR
            // changes only on LATCH, the EQ/GT/REQ status outputs show the last comparing state,
            // not the live comparators.
            ContainerBlock.Join("SR_IN", "OUT", "SR", "IN");
            ContainerBlock.Join("SR", "OUT", "SR_OUT", "IN");
            // Combine status bits
            ContainerBlock.Join("EQ", "OUT", "SR_IN", "IN1");
            ContainerBlock.Join("GT", "OUT", "SR_IN", "IN2");
            ContainerBlock.Join("REQ", "OUT", "SR_IN", "IN3");

            // Status bit outputs (direct from SR)
            ContainerBlock.CreateStatusOutput("EQ", "SR_OUT", "OUT1");
            ContainerBlock.CreateStatusOutput("GT", "SR_OUT", "OUT2");
            ContainerBlock.CreateStatusOutput("REQ", "SR_OUT", "OUT3");

            // -------------------------------------------------------------------------
            // Data path
            // -------------------------------------------------------------------------

            // width may not be same as C register...
            if (iConstWidth < 32)
            {
                // Example: a 10-bit CONST is combined with a 22-bit zero constant, so C always
                // receives 32 bits. The else branch handles an iConstWidth of 32 or more.
                ContainerBlock.CreateCombine("C_IN", iConstWidth, 32 - iConstWidth);
                ContainerBlock.Join("PROG", "CONST", "C_IN", "IN1");
                ContainerBlock.CreateConstant("PAD_C", 0, 32 - iConstWidth);
                ContainerBlock.Join("PAD_C", "OUT", "C_IN", "IN2");

                ContainerBlock.Join("C_IN", "OUT", "C", "IN");
            }
            else
            {
                ContainerBlock.Join("PROG", "CONST", "C", "IN");
            }

            // PC feeds its incrementer permanently; the result reaches PC only in the PC_INC
            // state.
            ContainerBlock.Join("PC", "OUT", "PC_INC", "IN1");

            ContainerBlock.Join("PROG", "IR", "CORE", "IR"); // Microcore input

            ContainerBlock.Join("PC", "OUT", "PROG", "PC"); // Program counter

            // -------------------------------------------------------------------------
            // External memory interface
            // -------------------------------------------------------------------------

            ContainerBlock.CreateCombine("MEM_OUT", 32, 24, 6, 1, 1);

            // MEM_OUT packs a request in this order: DR data (32), address (24, driven per state
            // by MemReq), RR tag (6), a zero bit, and the write flag on IN5, also set by MemReq.
            ContainerBlock.Join("DR", "OUT", "MEM_OUT", "IN1");         // output
            ContainerBlock.Join("MEM_OUT", "OUT", "MEMQO", "IN");
            ContainerBlock.Join("RR", "OUT", "MEM_OUT", "IN3");        // input
            ContainerBlock.Join("ZERO_BIT", "OUT", "MEM_OUT", "IN4");

            // The returned memory word splits into data (32), two bits, a 6-bit tag and two bits.
            // Only the data (OUT1) and the tag (OUT3) are joined to anything.
            ContainerBlock.CreateBreakout("MEM_READ", 32, 2, 6, 2);
            ContainerBlock.Join("MEMQI", "OUT", "MEM_READ", "IN");

            // RR's input is always RR+1, so any state that latches RR advances the tag. MEM_RESET
            // is the one that does so.
            ContainerBlock.Join("RR", "OUT", "RR_INC", "IN1");
            ContainerBlock.Join("RR_INC", "OUT", "RR", "IN");

            // REQ is true when the tag in the reply equals RR, which lets the program tell whether
            // MEMQI holds the answer to its own request. The bit is captured into SR whenever SR
            // latches.
            ContainerBlock.Join("RR", "OUT", "REQ", "IN1");
            ContainerBlock.Join("MEM_READ", "OUT3", "REQ", "IN2");

            // -------------------------------------------------------------------------
            // External event interface
            // -------------------------------------------------------------------------

            ContainerBlock.CreateCombine("E_OUT", 32, 2, 6, 1, 1);

            // E_OUT's IN5 is not joined here; EBusReq drives it per state, the same way MemReq
            // drives MEM_OUT's IN5.
            ContainerBlock.Join("E_OUT", "OUT", "EQO", "IN");

            ContainerBlock.Join("QO", "OUT", "E_OUT", "IN1");   // Data
            ContainerBlock.Join("ZERO", "OUT", "E_OUT", "IN2");      // Unused
            ContainerBlock.Join("QT", "OUT", "E_OUT", "IN3");   // Event Type
            ContainerBlock.Join("ZERO_BIT", "OUT", "E_OUT", "IN4");  // Unused

            // These joins are permanent: OUT1 goes to QI, OUT2 to QA, OUT3 to QT and OUT5 to QS,
            // while OUT4 has no destination. The registers take the bus values only when EQI_READ
            // latches them.
            ContainerBlock.CreateBreakout("E_IN", 32, 24, 6, 1, 1);
            ContainerBlock.Join("EQI", "OUT", "E_IN", "IN");

            ContainerBlock.Join("E_IN", "OUT1", "QI", "IN");
            ContainerBlock.Join("E_IN", "OUT2", "QA", "IN");
            ContainerBlock.Join("E_IN", "OUT3", "QT", "IN");
            ContainerBlock.Join("E_IN", "OUT5", "QS", "IN");

            // -------------------------------------------------------------------------
            // System stack and address generator
            // -------------------------------------------------------------------------

            ContainerBlock.Join("SP", "OUT", "STACK", "ADDRESS");
            // STACK is always addressed by SP, and neither PUSH_x nor PULL_x moves SP. Programs
            // must step SP with the separate SP_INC and SP_DEC states.
            ContainerBlock.Join("SP", "OUT", "SP_INC", "IN1");
            ContainerBlock.Join("SP", "OUT", "SP_DEC", "IN1");

            ContainerBlock.CreateALU("MC_INC",  ALUType.Inc,         7);
            ContainerBlock.CreateALU("MC_TIMEOUT_GT",  ALUType.CompareGreater,  7);
            ContainerBlock.CreateALU("MC_RETRY_GT",  ALUType.CompareGreater,    7);
            // MEM_TIMEOUT is true once MC reaches 120, and MEM_RETRY once MC reaches 60
            // (CompareGreater builds >=).
            ContainerBlock.CreateConstant("MC_TIMEOUT", 120, 7);
            ContainerBlock.CreateConstant("MC_RETRY", 60, 7);
            ContainerBlock.CreateConstant("MC_ZERO", 0, 7);
            // memory status bits
            ContainerBlock.CreateResize("MC_OUT", 7, 32);
            ContainerBlock.Join("MC", "OUT", "MC_OUT", "IN");

            ContainerBlock.Join("MC", "OUT", "MC_INC", "IN1");
            ContainerBlock.Join("MC_TIMEOUT", "OUT", "MC_TIMEOUT_GT", "IN2");
            ContainerBlock.Join("MC_RETRY", "OUT", "MC_RETRY_GT", "IN2");// > compare
            ContainerBlock.Join("MC", "OUT", "MC_TIMEOUT_GT", "IN1");
            ContainerBlock.Join("MC", "OUT", "MC_RETRY_GT", "IN1");// > compare

            // MEM_TIMEOUT and MEM_RETRY read the comparators directly, with no SR latch, so they
            // follow MC as soon as it changes. MEM_ERROR reflects ME.
            ContainerBlock.CreateStatusOutput("MEM_TIMEOUT", "MC_TIMEOUT_GT", "OUT");
            ContainerBlock.CreateStatusOutput("MEM_RETRY", "MC_RETRY_GT", "OUT");
            ContainerBlock.CreateStatusOutput("MEM_ERROR", "ME", "OUT");

            // Neuron words are split and recombined in the same field order (NL 8, NT 14, NC 14).
            // A READ_NEURON followed by WRITE_NEURON at the same NA, with no change in between,
            // therefore writes back the same word.
            ContainerBlock.CreateBreakout("NEURONS_OUT", 8, 14, 14);
            ContainerBlock.Join("NEURONS_OUT", "OUT1", "NL", "IN");
            ContainerBlock.Join("NEURONS_OUT", "OUT2", "NT", "IN");
            ContainerBlock.Join("NEURONS_OUT", "OUT3", "NC", "IN");

            ContainerBlock.CreateCombine("NEURONS_IN", 8, 14, 14);
            ContainerBlock.Join("NL", "OUT", "NEURONS_IN", "IN1");
            ContainerBlock.Join("NT", "OUT", "NEURONS_IN", "IN2");
            ContainerBlock.Join("NC", "OUT", "NEURONS_IN", "IN3");

            ContainerBlock.Join("NEURONS", "DATA_OUT", "NEURONS_OUT", "IN");
            ContainerBlock.Join("NEURONS_IN", "OUT", "NEURONS", "DATA_IN");
            // NA is the only NEURONS address. In this file NA is written only by PULL_NA.
            ContainerBlock.Join("NA", "OUT", "NEURONS", "ADDRESS");

            // 32-bit copies of the neuron fields; PushPullInstructionResized uses them as push
            // sources.
            ContainerBlock.CreateResize("NA_32", 7, 32);
            ContainerBlock.CreateResize("NL_32", 8, 32);
            ContainerBlock.CreateResize("NT_32", 14, 32);
            ContainerBlock.CreateResize("NC_32", 14, 32);

            ContainerBlock.Join("NC", "OUT", "NC_32", "IN");
            ContainerBlock.Join("NL", "OUT", "NL_32", "IN");
            ContainerBlock.Join("NT", "OUT", "NT_32", "IN");
            ContainerBlock.Join("NA", "OUT", "NA_32", "IN");

            ContainerBlock.Join("A", "OUT", "PROG", "IR");
            ContainerBlock.Join("B", "OUT", "PROG", "CONST");
            ContainerBlock.Join("QI", "OUT", "PROG", "ADDRESS");

            // Each named state below joins sources and activates blocks for one micro-operation.
            // The permanent joins above stay in place in every state.
            ControlState loState;

            // -------------------------------------------------------------------------
            // NOP
            // -------------------------------------------------------------------------
            loState = ContainerBlock.CreateControlState("NOP");

            // -------------------------------------------------------------------------
            // PC_INC
            //
            // pc <- pc + 1
            // -------------------------------------------------------------------------
            loState = ContainerBlock.CreateControlState("PC_INC");
            loState.Join("PC_INC", "OUT", "PC", "IN");
            loState.Activate("PC", "LATCH");
            // C latches together with PC, so it captures the CONST value present in the cycle PC
            // advances. PC_JUMP, LOAD_x_C, COMP_x_C, the C-operand ALU states and MemReq then use
            // that captured value.
            loState.Activate("C", "LATCH");

            // -------------------------------------------------------------------------
            // PC_JUMP
            //
            // pc <- c
            // -------------------------------------------------------------------------
            loState = ContainerBlock.CreateControlState("PC_JUMP");
            loState.Join("C", "OUT", "PC", "IN");
            loState.Activate("PC", "LATCH");

            // -------------------------------------------------------------------------
            // Instructions to operate on 'A' register
            // -------------------------------------------------------------------------

            // -------------------------------------------------------------------------
            // Comparison instructions
            // -------------------------------------------------------------------------
            // These remain separate as specific instructions with simpler formats
            // will be useful
            loState = ContainerBlock.CreateControlState("COMP_QT_C");
            // Example: QT = 5 and C = 5 latches EQ = 1 and GT = 0 into SR.
            Compare(loState, "PAD_QT", "OUT", "C", "OUT");

            // Each call makes a LOAD_dest_src state that latches dest from src's OUT; for example,
            // LoadInstruction("A", "B") yields LOAD_A_B, meaning A <- B.
            LoadInstruction("A", "B");      // LOAD_A_B
            LoadInstruction("B", "A");      // LOAD_B_A
            LoadInstruction("QO", "A");     // LOAD_QO_A
            LoadInstruction("A", "QI");     // LOAD_A_QI

            LoadInstruction("QO", "B");     // LOAD_QO_B
            LoadInstruction("B", "QI");     // LOAD_B_QI

            LoadInstruction("DR", "A");     // LOAD_DR_A
            LoadInstruction("A", "DR");     // LOAD_A_DR

            LoadInstruction("DR", "B");     // LOAD_DR_B
            LoadInstruction("B", "DR");     // LOAD_B_DR

            LoadInstruction("QO", "QI");      // LOAD_QO_QI

            LoadInstruction("QT", "A");     // LOAD_QT_A
            LoadInstruction("QT", "B");     // LOAD_QT_B

            // Each LOAD_x_C state copies the 32-bit C register into x.
            LoadConstInstruction("A");    // LOAD_A_C
            LoadConstInstruction("B");    // LOAD_B_C
            LoadConstInstruction("DR");     // LOAD_DR_C
            LoadConstInstruction("QT");     // LOAD_QT_C

            // Each COMP_x_C state sets SR's EQ and GT from x against C.
            CompareInstruction("A");    // COMP_A_C
            CompareInstruction("B");    // COMP_B_C
            CompareInstruction("DR");     // COMP_DR_C

            // Lets the program test the wait counter against a constant through SR, as an
            // alternative to the MEM_RETRY and MEM_TIMEOUT outputs.
            loState = ContainerBlock.CreateControlState("COMP_MC_C");
            Compare(loState, "MC_OUT", "OUT", "C", "OUT");

            loState = ContainerBlock.CreateControlState("COMP_A_B");
            Compare(loState, "A", "OUT", "B", "OUT");
            CompareInstruction("MC_OUT");

            // -------------------------------------------------------------------------
            // Stack instructions
            // -------------------------------------------------------------------------
            PushPullInstruction("A");   // PUSH_A, PULL_A
            // Each register gets PUSH_x, which writes x to STACK[SP], and PULL_x, which latches x
            // from STACK[SP].
            PushPullInstruction("B");   // PUSH_B, PULL_B
            PushPullInstruction("DR");  // PUSH_DR, PULL_DR
            PushPullInstruction("PC");  // PUSH_PC, PULL_PC

            // The narrow neuron registers push through their _32 copies but pull straight into the
            // narrow register.
            PushPullInstructionResized("NA");   // PUSH_NA, PULL_NA
            PushPullInstructionResized("NC");   // PUSH_NC, PULL_NC
            PushPullInstructionResized("NL");   // PUSH_NL, PULL_NL
            PushPullInstructionResized("NT");   // PUSH_NT, PULL_NT

            loState = ContainerBlock.CreateControlState("SP_DEC");
            loState.Join("SP_DEC", "OUT", "SP", "IN");
            loState.Activate("SP", "LATCH");

            loState = ContainerBlock.CreateControlState("SP_INC");
            loState.Join("SP_INC", "OUT", "SP", "IN");
            loState.Activate("SP", "LATCH");

            // -------------------------------------------------------------------------
            // Arithmetic instructions
            // We can afford to generate all of these with our logic budget, giving the
            // microcore room for possible emergent behaviours 
            // -------------------------------------------------------------------------
            ALUInstruction("A", "AND", "C", "OUT");
            // Each state writes the result back into the first register and latches SR from the
            // result against zero. Example: ADD_A_C with A = 3 and C = 4 leaves A = 7, with EQ = 0
            // and GT = 1 in SR.
            ALUInstruction("B", "AND", "C", "OUT");
            ALUInstruction("A", "OR", "C", "OUT");
            ALUInstruction("B", "OR", "C", "OUT");        
            ALUInstruction("A", "ADD", "C", "OUT");
            ALUInstruction("B", "ADD", "C", "OUT");
            ALUInstruction("A", "SUB", "C", "OUT");
   
            // With B as the second operand, names become e.g. ADD_A_B.
            ALUInstruction("A", "AND", "B", "OUT");       // A AND B
            ALUInstruction("A", "OR", "B", "OUT");        // A OR B
            ALUInstruction("A", "ADD", "B", "OUT");       // A ADD B
            ALUInstruction("A", "SUB", "B", "OUT");       // A SUB B

            // -------------------------------------------------------------------------
            // Shift instructions
            // -------------------------------------------------------------------------
            ShiftInstruction("B", "8");
            // ShiftInstruction("B", "8") yields LSL8_B and LSR8_B. "14" yields only LSL14_B, and
            // "17" and "20" yield only LSR17_A and LSR20_A, since only those shifters exist.
            ShiftInstruction("B","14");
            ShiftInstruction("A","17");
            ShiftInstruction("A","20");

            // -------------------------------------------------------------------------
            // Clear
            //
            // A <- 0
            // -------------------------------------------------------------------------
            Clear("A");
            Clear("B");

            // -------------------------------------------------------------------------
            // MEM_CLEAR
            // MEMQI <- 0
            // -------------------------------------------------------------------------
            loState = ContainerBlock.CreateControlState("MEM_CLEAR");
            // Only a READ activation on MEMQI. No register latches in this state, so nothing from
            // MEMQI is kept.
            loState.Activate("MEMQI", "READ");

            // -------------------------------------------------------------------------
            // LOAD_DR_MEMQI
            // DR <- MEMQI[31:0]
            // -------------------------------------------------------------------------
            loState = ContainerBlock.CreateControlState("LOAD_DR_MEMQI");
            // The reply's data field goes to DR. Whether the reply matches the request is checked
            // separately, through REQ in SR.
            loState.Join("MEM_READ", "OUT1", "DR", "IN");
            loState.Activate("DR", "LATCH");

            // -------------------------------------------------------------------------
            // MEM_POST
            // MEMQO <- XQQQQQ(A)(C) [ALU],0,DR, AREQUEST
            // -------------------------------------------------------------------------

            MemReq("A",true);
            // Builds MEM_POST_WRITE_A/B and MEM_POST_READ_A/B, each posting a request whose
            // address is A or B plus C.
            MemReq("B",true);
            MemReq("A",false);
            MemReq("B",false);
            
            // Builds EQO_POST_WRITE and EQO_POST_READ, each sending QO and QT on the event bus.
            EBusReq(true);
            EBusReq(false);

            // -------------------------------------------------------------------------
            // EQI_READ
            // Latches the input external bus for validation.
            // -------------------------------------------------------------------------
            loState = ContainerBlock.CreateControlState("EQI_READ");
            // All four Q registers latch in the same state as the READ, so they capture the word
            // currently on EQI.
            loState.Activate("QI", "LATCH");
            loState.Activate("QT", "LATCH");
            loState.Activate("QS", "LATCH");
            loState.Activate("QA", "LATCH");
            loState.Activate("EQI", "READ");

            // -------------------------------------------------------------------------
            // LOAD_A_QA
            // Load QA into A
            // -------------------------------------------------------------------------
            loState = ContainerBlock.CreateControlState("LOAD_A_QA");
            loState.Join("QA_OUT", "OUT", "A", "IN");
            loState.Activate("A", "LATCH");

            // -------------------------------------------------------------------------
            // Reset MC counter
            // -------------------------------------------------------------------------
            loState = ContainerBlock.CreateControlState("MEM_RESET");
            // Starts a new memory exchange: MC returns to 0, ME is cleared, and RR latches from
            // RR_INC so the next request carries a new tag (for example, RR 5 becomes 6).
            loState.Join("MC_ZERO", "OUT", "MC", "IN");
            loState.Activate("MC", "LATCH");
            loState.Join("ZERO_BIT", "OUT", "ME", "IN");
            loState.Activate("ME", "LATCH");
            loState.Activate("RR", "LATCH");

            // -------------------------------------------------------------------------
            // Latch memory error status
            // -------------------------------------------------------------------------
            loState = ContainerBlock.CreateControlState("MEM_ERROR");
            // Sets ME to 1; it stays set until MEM_RESET clears it.
            loState.Activate("ME", "LATCH");
            loState.Join("ONE_BIT", "OUT", "ME", "IN");

            // -------------------------------------------------------------------------
            // MC_INC
            // -------------------------------------------------------------------------
            loState = ContainerBlock.CreateControlState("MC_INC");
            // Advances MC by one. MEM_RETRY and MEM_TIMEOUT follow the new count directly.
            loState.Join("MC_INC", "OUT", "MC", "IN");
            loState.Activate("MC", "LATCH");

            // -------------------------------------------------------------------------
            // READ_NEURON
            // -------------------------------------------------------------------------
            loState = ContainerBlock.CreateControlState("READ_NEURON");
            // Latches the NL, NT and NC fields of the NEURONS word at address NA, as split by
            // NEURONS_OUT.
            loState.Activate("NC", "LATCH");
            loState.Activate("NT", "LATCH");
            loState.Activate("NL", "LATCH");

            // -------------------------------------------------------------------------
            // WRITE_NEURON
            // -------------------------------------------------------------------------
            loState = ContainerBlock.CreateControlState("WRITE_NEURON");
            // Writes the current NL, NT and NC, packed by NEURONS_IN, into NEURONS at NA.
            loState.Activate("NEURONS", "WRITE");

            // -------------------------------------------------------------------------
            // PROGRAM
            // -------------------------------------------------------------------------
            loState = ContainerBlock.CreateControlState("PROGRAM");
            loState.Activate("PROG", "PROGRAM");
        }

        /// <summary>
        /// Drives EQ and GT with the two operands for this state only, then latches SR; REQ is
        /// latched as well because SR_IN always includes it. Example: operands 2 and 9 give EQ = 0
        /// and GT = 0.
        /// </summary>
        private void Compare(ControlState poControl, string psBlockA, string psInputA, string psBlockB, string psInputB)
        {
            poControl.Join(psBlockA, psInputA, "EQ", "IN1");
            poControl.Join(psBlockB, psInputB, "EQ", "IN2");
            poControl.Join(psBlockA, psInputA, "GT", "IN1");
            poControl.Join(psBlockB, psInputB, "GT", "IN2");
            poControl.Activate("SR", "LATCH");
        }

        /// <summary>
        /// Makes CLEAR_reg, which loads the 32-bit ZERO constant into the register.
        /// </summary>
        private void Clear(string psReg)
        {
            ControlState loState = ContainerBlock.CreateControlState("CLEAR_" + psReg);
            loState.Join("ZERO", "OUT", psReg, "IN");
            loState.Activate(psReg, "LATCH");
        }

        /// <summary>
        /// Looks up LSL&lt;width&gt; and LSR&lt;width&gt; among the existing blocks and makes a
        /// state for each one found, named e.g. LSR17_A. The register feeds the shifter and latches
        /// its output in the same state. A width with no matching shifter creates nothing and
        /// raises no error.
        /// </summary>
        private void ShiftInstruction(string psReg, string psWidth)
        {
            string lsName;
            ControlState loState;
            if (ContainerBlock.Blocks.ContainsKey("LSL" + psWidth))
            {
                lsName = "LSL" + psWidth + "_" + psReg;
                loState = ContainerBlock.CreateControlState(lsName);
                loState.Join(psReg, "OUT", "LSL" + psWidth, "IN1");
                loState.Activate(psReg, "LATCH");
                loState.Join("LSL" + psWidth, "OUT", psReg, "IN");
            }
            if (ContainerBlock.Blocks.ContainsKey("LSR" + psWidth))
            {
                lsName = "LSR" + psWidth + "_" + psReg;
                loState = ContainerBlock.CreateControlState(lsName);
                loState.Join(psReg, "OUT", "LSR" + psWidth, "IN1");
                loState.Activate(psReg, "LATCH");
                loState.Join("LSR" + psWidth, "OUT", psReg, "IN");
            }
        }

        private void LoadInstruction(string psRegDestination, string psRegSource)
        {
            string lsName = "LOAD_" + psRegDestination + "_" + psRegSource;
            ControlState loState = ContainerBlock.CreateControlState(lsName);
            loState.Join(psRegSource, "OUT", psRegDestination, "IN");
            loState.Activate(psRegDestination, "LATCH");
        }

        /// <summary>
        /// The value comes from C, so it is whatever C captured at the last PC_INC.
        /// </summary>
        private void LoadConstInstruction(string psRegDestination)
        {
            string lsName = "LOAD_" + psRegDestination + "_C";
            ControlState loState = ContainerBlock.CreateControlState(lsName);
            loState.Join("C", "OUT", psRegDestination, "IN");
            loState.Activate(psRegDestination, "LATCH");
        }

        /// <summary>
        /// psReg serves both as part of the name and as the source block, so it must be a block
        /// with an OUT. For example, "MC_OUT" gives COMP_MC_OUT_C.
        /// </summary>
        private void CompareInstruction(string psReg)
        {
            string lsName = "COMP_" + psReg + "_C";
            ControlState loState = ContainerBlock.CreateControlState(lsName);
            Compare(loState, psReg, "OUT", "C", "OUT");
        }

        /// <summary>
        /// Writes at STACK's current address, which is SP. Callers pass the block and output, so
        /// widened sources such as NA_32 can be used.
        /// </summary>
        private void Push(ControlState poControl, string psBlock, string psOutput)
        {
            poControl.Activate("STACK", "WRITE");
            poControl.Join(psBlock, psOutput, "STACK", "DATA_IN");
        }

        /// <summary>
        /// Reads STACK at SP into the block's input and latches it in the same state.
        /// </summary>
        private void Pull(ControlState poControl, string psBlock, string psInput)
        {
            poControl.Join("STACK", "DATA_OUT", psBlock, psInput);
            poControl.Activate(psBlock, "LATCH");
        }

        private void PushPullInstruction(string psReg)
        {
            string lsName = "PUSH_" + psReg;
            ControlState loState = ContainerBlock.CreateControlState(lsName);
            Push(loState, psReg, "OUT");
            
            lsName = "PULL_" + psReg;
            loState = ContainerBlock.CreateControlState(lsName);
            Pull(loState, psReg, "IN");
        }

        private void PushPullInstructionResized(string psReg)
        {
            string lsName = "PUSH_" + psReg;
            ControlState loState = ContainerBlock.CreateControlState(lsName);
            Push(loState, psReg + "_32", "OUT");

            lsName = "PULL_" + psReg;
            loState = ContainerBlock.CreateControlState(lsName);
            Pull(loState, psReg, "IN");
        }

        /// <summary>
        /// The name follows the pattern ALU_reg_operand, e.g. SUB_A_B. If the operand block is
        /// PROG, its output name replaces it, e.g. ADD_A_CONST. The same state latches both the
        /// register and SR.
        /// </summary>
        private void ALUInstruction(string psReg, string psALU, string psBlockB, string psOutputB)
        {
            string lsName = psALU + "_" + psReg + "_" + psBlockB;
            if (psBlockB == "PROG")
                lsName = psALU + "_" + psReg + "_" + psOutputB;
            ControlState loState = ContainerBlock.CreateControlState(lsName);
            loState.Join(psReg, "OUT", psALU, "IN1");
            loState.Join(psBlockB, psOutputB, psALU, "IN2");
            loState.Join(psALU, "OUT", psReg, "IN");
            loState.Activate(psReg, "LATCH");
            Compare(loState, psALU, "OUT", "ZERO", "OUT");
        }

        /// <summary>
        /// Builds MEM_POST_READ_x or MEM_POST_WRITE_x. x + C through the shared ADD ALU forms
        /// MEM_OUT's address field, and IN5 carries 1 for write and 0 for read. MEMQO then latches
        /// the packed word along with DR and RR. Example: A = 0x100 and C = 4 posts address 0x104.
        /// </summary>
        private void MemReq(string Addr, bool pbWrite)
        {
            string lsname = "MEM_POST_READ_";
            if (pbWrite) lsname = "MEM_POST_WRITE_";
            lsname += Addr;
            ControlState loState = ContainerBlock.CreateControlState(lsname);
            loState.Join(Addr, "OUT", "ADD", "IN1");
            loState.Join("C", "OUT", "ADD", "IN2");
            loState.Join("ADD", "OUT", "MEM_OUT", "IN2");
            if (pbWrite) loState.Join("ONE_BIT", "OUT", "MEM_OUT", "IN5");
            else loState.Join("ZERO_BIT", "OUT", "MEM_OUT", "IN5");
            loState.Activate("MEMQO", "LATCH");
        }

        /// <summary>
        /// The only difference between the two states is E_OUT's IN5: write drives ZERO_BIT and
        /// read drives ONE_BIT. Both then latch EQO with QO and QT.
        /// </summary>
        private void EBusReq(bool pbWrite)
        {
            string lsname = "EQO_POST_READ";
            if (pbWrite) lsname = "EQO_POST_WRITE";

            ControlState loState = ContainerBlock.CreateControlState(lsname);

            if (pbWrite) loState.Join("ZERO_BIT", "OUT", "E_OUT", "IN5");
            else loState.Join("ONE_BIT", "OUT", "E_OUT", "IN5");

            loState.Activate("EQO", "LATCH");
        }

        private void ReadQ(ControlState poControl, string psQ, string psDataReg)
        {
            poControl.Join(psQ, "OUT", psDataReg, "IN");
            poControl.Activate(psDataReg, "LATCH");
            poControl.Activate(psQ, "READ");
        }

        /// <summary>
        /// Adds waveform views for the core's registers and buses, hiding handshake and raw bus
        /// signals, then lets the microcore and program block add theirs. DefineFabric must already
        /// have run.
        /// </summary>
        public void AddSignalViews()
        {
            base.ContainerBlock.AddSignalView("A", "OUT", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("B", "OUT", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("DR", "OUT", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("SR", "OUT");
            base.ContainerBlock.AddSignalView("C", "OUT", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("PROG", "IR", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("PC", "OUT", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("QT", "OUT", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("QI", "OUT", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("QO", "OUT", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("QA", "OUT", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("QS", "OUT").Hidden = true;
            base.ContainerBlock.AddSignalView("SP", "OUT", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("RR", "OUT", SignalFormat.Hex);
            var sv = base.ContainerBlock.AddSignalView("MEMQI", "OUT");
            sv.SignalFormat = SignalFormat.Hex;
            sv.Hidden = true;
            base.ContainerBlock.AddSignalView("MEMQI", "READY").Hidden = true;
            base.ContainerBlock.AddSignalView("EQI", "OUT").Hidden = true;
            sv = base.ContainerBlock.AddSignalView("EQI", "READY");
            sv.SignalFormat = SignalFormat.Hex;
            sv.Hidden = true;
            base.ContainerBlock.AddSignalView("MEMQO", "STALL").Hidden = true;
            base.ContainerBlock.AddSignalView("EQO", "STALL").Hidden = true;
            base.ContainerBlock.AddSignalView("MC", "OUT").Hidden = true;
            base.ContainerBlock.AddSignalView("ME", "OUT").Hidden = false;
            base.ContainerBlock.AddSignalView("NA", "OUT", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("NC", "OUT", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("NT", "OUT", SignalFormat.Hex);
            base.ContainerBlock.AddSignalView("NL", "OUT", SignalFormat.Hex);
            sv = base.ContainerBlock.AddSignalView("NEURONS", "DATA_OUT", SignalFormat.Hex);
            sv.Hidden = true;

            this.oMicroCore.AddSignalViews();
            this.oProgram.AddSignalViews();
        }

        /// <summary>
        /// Displays this block's signals, then the microcore's and the program's, at the given
        /// clock time.
        /// </summary>
        public void SignalDisplay(HardwareScript poScript, int piClockTime)
        {
            base.ContainerBlock.SignalDisplay(poScript, piClockTime);
            oMicroCore.SignalDisplay(poScript, piClockTime);
            oProgram.SignalDisplay(poScript, piClockTime);
        }

        /// <summary>
        /// The program accessors below delegate to the program block created in DefineFabric.
        /// </summary>
        public String GetProgramText()
        {
            return oProgram.GetProgramText();
        }

        public Dictionary<int,int> GetProgramAddressToLine()
        {
            return oProgram.GetProgramAddressToLine();
        }

        /// <summary>
        /// Asks the program block to load its RAM program.
        /// </summary>
        public void LoadRAMProgram()
        {
            
            oProgram.LoadRAMProgram();
          
        }

        /// <summary>
        /// Copies the names in the SNNCore table's Ops dictionary into a new list, so callers can
        /// change the list without affecting the table.
        /// </summary>
        public List<string> GetOpCodes()
        {
            List<string> loList = new List<string>();
            foreach (string lsOpName in oTable.Ops.Keys)
                loList.Add(lsOpName);
            return loList;
        }


        public List<int> GetBreakpoints()
        {

         return oProgram.GetBreakpoints();

        }
    }
}

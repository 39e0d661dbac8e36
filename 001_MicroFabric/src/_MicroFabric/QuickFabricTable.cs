/*
 * Defines each op-code as a sequence of steps that name control states built in
 * QuickFabric.DefineControlStates. Branch and jump instructions choose between labelled steps
 * within an op. The multi-step ops cover conditional and unconditional jumps, stack push and pull,
 * and program writes. AddSimpleOp turns a single state into a one-step op of the same name. The
 * whole table is built in the constructor and then shared by the core and the program store.
 */
using RapidHDL;

namespace _MicroFabric
{
    public class QuickFabricTable : MicroCoreTable
    {
        public QuickFabricTable()
        {
            MicroCoreOp op;

            // If EQI_READY holds, control goes to the PC_JUMP step. Otherwise the jump skips to
            // the NOP labelled EQI_NOT_READY. Both paths then run the same trailing NOPs, so the
            // ready path is one state longer.
            op = AddOp("JMP_EQI");
            op.AddBranchInstruction("EQI_READY", "EQI_READY"); // branch to the jump when the EQI is ready
            op.AddJumpInstruction("EQI_NOT_READY");
            op.AddStateInstruction("PC_JUMP", "EQI_READY");
            op.AddStateInstruction("NOP","EQI_NOT_READY");
            op.AddStateInstruction("NOP");
            op.AddStateInstruction("NOP");


            // BEQ tests the last comparison held in SR. Example: after COMP_A_C with A = 5 and C =
            // 5, SR is 1 and PC_JUMP runs; if they differ, only the NOP runs.
            op = AddOp("BEQ");
            op.AddBranchInstruction("EQ","JMP_0_EQ");
            op.AddJumpInstruction("JMP_0_DONE");
            op.AddStateInstruction("PC_JUMP","JMP_0_EQ");
            op.AddStateInstruction("NOP","JMP_0_DONE");

            op = AddOp("JMP");
            op.AddStateInstruction("PC_JUMP");
            op.AddStateInstruction("NOP");
            op.AddStateInstruction("NOP");
            op.AddStateInstruction("NOP");

            
            op = AddOp("PUSH_A");
            op.AddStateInstruction("PUSH_A");
            op.AddStateInstruction("SP_INC");


            // SP is decremented before the read so the read hits the last pushed slot. The two
            // NOPs leave cycles between the SP change and A latching STACK's output.
            op = AddOp("PULL_A");
            op.AddStateInstruction("SP_DEC");
            op.AddStateInstruction("NOP");
            op.AddStateInstruction("NOP");
            op.AddStateInstruction("PULL_A");


            op = AddOp("PUSH_B");
            op.AddStateInstruction("PUSH_B");
            op.AddStateInstruction("SP_INC");


            op = AddOp("PULL_B");
            op.AddStateInstruction("SP_DEC");
            op.AddStateInstruction("NOP");
            op.AddStateInstruction("NOP");
            op.AddStateInstruction("PULL_B");
            
            // PROGRAM
            op = AddOp("PROGRAM");
            // This asserts PROG's PROGRAM control for three consecutive states, using the A, B and
            // QI values fixed into PROG's ports.
            op.AddStateInstruction("PROGRAM");
            op.AddStateInstruction("PROGRAM");
            op.AddStateInstruction("PROGRAM");

            // NOP
            AddSimpleOp("NOP");

            // LOAD_A
            AddSimpleOp("LOAD_A_C");

            // LOAD_B
            AddSimpleOp("LOAD_B_C");

            // LOAD_A_QI
            AddSimpleOp("LOAD_A_QI");

            // LOAD_QO_A
            AddSimpleOp("LOAD_QO_A");

            // EQI_READ
            AddSimpleOp("EQI_READ");

            // COMP_A_C
            AddSimpleOp("COMP_A_C");

            // COMP_A_B
            AddSimpleOp("COMP_A_B");

            // ADD_A_C
            AddSimpleOp("ADD_A_C");

            // ADD_A_B
            AddSimpleOp("ADD_A_B");
            
            // EQO_POST
            AddSimpleOp("EQO_POST");

            //COMP_QT_C
            AddSimpleOp("COMP_QT_C");
        }

        /// <summary>
        /// The op's only step is the control state of the same name, so psName must match a state
        /// created in DefineControlStates.
        /// </summary>
        public void AddSimpleOp(string psName)
        {
            MicroCoreOp op = AddOp(psName);
            op.AddStateInstruction(psName);
        }
    }
}

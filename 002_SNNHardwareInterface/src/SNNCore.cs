/*
 * Builds the microcode operation table for the spiking-network core. The constructor registers
 * single-step operations first, then the multi-step control-flow, stack and memory operations.
 * Each op is a named, ordered list of state, branch and jump instructions. A branch or jump names
 * a label, and that label string appears as the extra argument of another instruction in the same
 * op, so labels are matched within the op that declares them. Many ops pad with NOP states, which
 * gives fixed step counts around jumps, stack pointer changes and memory handshakes.
 */
using RapidHDL;
using System.Windows.Forms;

namespace SNNHardwareInterface
{
    public class SNNCore : MicroCoreTable
    {
        public SNNCore()
        {
            AddSimpleOps();
            AddBranchOps();
        }

        /// <summary>
        /// Registers an op whose only instruction is a state with the same name; for example,
        /// AddSimpleOp("MC_INC") gives an op MC_INC with one MC_INC state. It is public, so callers
        /// can add more one-step ops after construction.
        /// </summary>
        public void AddSimpleOp(string psName)
        {
            MicroCoreOp opAdd = AddOp(psName);
            opAdd.AddStateInstruction(psName);
        }

        private void AddBranchOps()
        {
            MicroCoreOp opAdd;
            // Goes to the PC_JUMP labelled MEM_ERROR_YES when MEM_ERROR holds; otherwise it jumps
            // over it to the NOP labelled MEM_ERROR_NO.
            opAdd = AddOp("JMP_MEM_ERROR");
            opAdd.AddBranchInstruction("MEM_ERROR", "MEM_ERROR_YES");
            opAdd.AddJumpInstruction("MEM_ERROR_NO");
            opAdd.AddStateInstruction("PC_JUMP", "MEM_ERROR_YES");
            opAdd.AddStateInstruction("NOP", "MEM_ERROR_NO");

            // Waits three NOP steps before testing EQI_READY. When ready it reaches the PC_JUMP
            // labelled EQI_READY; otherwise it jumps to the NOP block labelled EQI_NOT_READY.
            opAdd = AddOp("JMP_EQI");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddBranchInstruction("EQI_READY", "EQI_READY");
            opAdd.AddJumpInstruction("EQI_NOT_READY");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("PC_JUMP", "EQI_READY");
            opAdd.AddStateInstruction("NOP", "EQI_NOT_READY");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");

            opAdd = AddOp("JMP_EQO");
            // Unlike the other conditional jumps, the taken branch here is the no-jump path: when
            // EQO_STALL holds it skips PC_JUMP and lands on the NOP block; otherwise PC_JUMP runs
            // next.
            opAdd.AddBranchInstruction("EQO_STALL", "EQO_NOT_READY");
            opAdd.AddStateInstruction("PC_JUMP");
            opAdd.AddStateInstruction("NOP", "EQO_NOT_READY");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");

            opAdd = AddOp("BEQ");
            // Jumps only when EQ holds; in the other case the unconditional jump skips PC_JUMP.
            opAdd.AddBranchInstruction("EQ", "JMP_0_EQ");
            opAdd.AddJumpInstruction("JMP_0_DONE");
            opAdd.AddStateInstruction("PC_JUMP", "JMP_0_EQ");
            opAdd.AddStateInstruction("NOP", "JMP_0_DONE");

            opAdd = AddOp("BGE");
            // Same shape as BEQ, but the condition tested is GT.
            opAdd.AddBranchInstruction("GT", "JMP_GT");
            opAdd.AddJumpInstruction("JMP_GT_DONE");
            opAdd.AddStateInstruction("PC_JUMP", "JMP_GT");
            opAdd.AddStateInstruction("NOP", "JMP_GT_DONE");

            opAdd = AddOp("JMP");
            opAdd.AddStateInstruction("PC_JUMP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");

            // Pushes the PC and advances the stack pointer before PC_JUMP, so RTS has a value to
            // pull. The three trailing NOPs match the padding after JMP.
            opAdd = AddOp("JSR");
            opAdd.AddStateInstruction("PUSH_PC");
            opAdd.AddStateInstruction("SP_INC");
            opAdd.AddStateInstruction("PC_JUMP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");

            opAdd = AddOp("RTS");
            // Reverses JSR: the stack pointer is decremented first, so PULL_PC reads the slot
            // PUSH_PC wrote, with three NOP steps between the decrement and the read.
            opAdd.AddStateInstruction("SP_DEC");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("PULL_PC");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");

            opAdd = AddOp("PROGRAM");
            opAdd.AddStateInstruction("PROGRAM");
            opAdd.AddStateInstruction("PROGRAM");
            opAdd.AddStateInstruction("PROGRAM");
            opAdd.AddStateInstruction("PROGRAM");
            opAdd.AddStateInstruction("PROGRAM");
            opAdd.AddStateInstruction("PROGRAM");
            opAdd.AddStateInstruction("PROGRAM");

            // Produces the READ_A, READ_B, WRITE_A and WRITE_B ops.
            MemoryInstruction("A", true);
            MemoryInstruction("B", true);
            MemoryInstruction("A", false);
            MemoryInstruction("B", false);
        }


        /// <summary>
        /// Builds a READ_&lt;reg&gt; or WRITE_&lt;reg&gt; op around a memory handshake. For psReg
        /// "A" and pbRead true, the op is READ_A and its post state is MEM_POST_READ_A. Because
        /// suffixes are appended with no separator, its labels are READ_ACLEAR, READ_ACLEAR_DATA,
        /// READ_APOST, READ_ATEST_READY, READ_AERROR, READ_AREADY and READ_AGOOD.
        /// </summary>
        private void MemoryInstruction(string psReg, bool pbRead)
        {
            string psName = "";
            string psPost = "";
            MicroCoreOp opAdd;
            int pi;
            if (pbRead==true)
            {
                psName = "READ_" + psReg;
                psPost = "MEM_POST_READ_" + psReg;
            }
            else
            {
                psName = "WRITE_" + psReg;
                psPost = "MEM_POST_WRITE_" + psReg;
            }

            opAdd = AddOp(psName);
            opAdd.AddStateInstruction("MEM_RESET");
            // The three-argument form gives this branch its own label. While MEMQI_READY holds, it
            // goes to CLEAR_DATA, which runs MEM_CLEAR and jumps back here. So pending data is
            // drained before the request is posted.
            opAdd.AddBranchInstruction("MEMQI_READY", psName + "CLEAR_DATA", psName + "CLEAR");
            opAdd.AddStateInstruction(psPost, psName + "POST");
            // Fixed wait of eight NOP steps after posting, before readiness is first checked.
            for (pi = 0; pi < 8; pi++)
            {
                opAdd.AddStateInstruction("NOP");
            }

            // Polling loop: each pass runs MC_INC, leaves for ERROR on MEM_TIMEOUT, leaves for
            // READY on MEMQI_READY, and otherwise jumps back here. Timeout is tested before
            // readiness on every pass.
            opAdd.AddStateInstruction("MC_INC", psName + "TEST_READY");
            opAdd.AddBranchInstruction("MEM_TIMEOUT", psName + "ERROR");
            opAdd.AddBranchInstruction("MEMQI_READY", psName + "READY");
            opAdd.AddJumpInstruction(psName + "TEST_READY");

            opAdd.AddStateInstruction("MEM_CLEAR", psName + "CLEAR_DATA");
            opAdd.AddJumpInstruction(psName + "CLEAR");

            // ERROR sits directly before READY in the list, with no jump between them.
            opAdd.AddStateInstruction("MEM_ERROR", psName + "ERROR");
            opAdd.AddStateInstruction("NOP", psName + "READY");

            // A read copies MEMQI into DR with LOAD_DR_MEMQI and then runs MEM_CLEAR; a write only
            // clears. Both put the GOOD label on their first step.
            if (pbRead == true)
            {
                opAdd.AddStateInstruction("LOAD_DR_MEMQI", psName + "GOOD");
                opAdd.AddStateInstruction("MEM_CLEAR");
            }
            else
                opAdd.AddStateInstruction("MEM_CLEAR", psName + "GOOD");
        }




        /// <summary>
        /// Same handshake as MemoryInstruction, but the ops are named READ_VAR_&lt;reg&gt; and
        /// WRITE_VAR_&lt;reg&gt;, and the wait after posting is ten NOPs instead of eight. The
        /// handshake is bracketed by saving and restoring DR: DR is pushed first and pulled last,
        /// using the push-then-increment and decrement-then-pull order of the stack ops.
        /// </summary>
        private void MemoryAddrInstruction(string psReg, bool pbRead)
        {
            string psName = "";
            string psPost = "";
            MicroCoreOp opAdd;
            int pi;
            if (pbRead == true)
            {
                psName = "READ_VAR_" + psReg;
                psPost = "MEM_POST_READ_" + psReg;
            }
            else
            {
                psName = "WRITE_VAR_" + psReg;
                psPost = "MEM_POST_WRITE_" + psReg;
            }

            opAdd = AddOp(psName);
            opAdd.AddStateInstruction("PUSH_DR");
            opAdd.AddStateInstruction("SP_INC");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            // For a write, LOAD_DR_<reg> runs here, after DR has been pushed and before
            // CLEAR_<reg>.
            if (pbRead==false)
                opAdd.AddStateInstruction("LOAD_DR_" + psReg);
            opAdd.AddStateInstruction("CLEAR_" + psReg);
            opAdd.AddStateInstruction("MEM_RESET");
            opAdd.AddBranchInstruction("MEMQI_READY", psName + "CLEAR_DATA", psName + "CLEAR");
            opAdd.AddStateInstruction(psPost, psName + "POST");
            for (pi = 0; pi < 10; pi++)
            {
                opAdd.AddStateInstruction("NOP");
            }
            opAdd.AddStateInstruction("MC_INC", psName + "TEST_READY");
            opAdd.AddBranchInstruction("MEM_TIMEOUT", psName + "ERROR");
            opAdd.AddBranchInstruction("MEMQI_READY", psName + "READY");
            opAdd.AddJumpInstruction(psName + "TEST_READY");

            opAdd.AddStateInstruction("MEM_CLEAR", psName + "CLEAR_DATA");
            opAdd.AddJumpInstruction(psName + "CLEAR");

            opAdd.AddStateInstruction("MEM_ERROR", psName + "ERROR");
            opAdd.AddStateInstruction("NOP", psName + "READY");

            if (pbRead == true)
            {
                opAdd.AddStateInstruction("LOAD_DR_MEMQI", psName + "GOOD");
                opAdd.AddStateInstruction("MEM_CLEAR");
            }
            else
                opAdd.AddStateInstruction("MEM_CLEAR", psName + "GOOD");

            // LOAD_<reg>_DR runs before SP_DEC and PULL_DR, so it sees DR as the handshake left
            // it, not the restored value.
            opAdd.AddStateInstruction("LOAD_" + psReg + "_DR");
            opAdd.AddStateInstruction("SP_DEC");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("PULL_DR");
        }


        /// <summary>
        /// Adds two ops per register. Push stores and then increments SP. Pull decrements SP first,
        /// waits two NOP steps, then reads, so it reads the slot the last push wrote.
        /// </summary>
        private void AddPushPullOp(string psRegister)
        {
            MicroCoreOp opAdd;

            opAdd = AddOp("PUSH_" + psRegister);
            opAdd.AddStateInstruction("PUSH_" + psRegister);
            opAdd.AddStateInstruction("SP_INC");

            opAdd = AddOp("PULL_" + psRegister);
            opAdd.AddStateInstruction("SP_DEC");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("NOP");
            opAdd.AddStateInstruction("PULL_" + psRegister);
        }

        /// <summary>
        /// LOAD_DR_MEMQI and MC_INC are registered as ops here and are also used as states inside
        /// the memory ops.
        /// </summary>
        private void AddSimpleOps()
        {
            AddSimpleOp("NOP");
            AddSimpleOp("EQO_POST_WRITE");
            AddSimpleOp("EQO_POST_READ");

            AddSimpleOp("COMP_QT_C");
            AddSimpleOp("LOAD_A_B");
            AddSimpleOp("LOAD_B_A");
            AddSimpleOp("LOAD_QO_A");
            AddSimpleOp("LOAD_A_QI");
            AddSimpleOp("LOAD_QO_B");
            AddSimpleOp("LOAD_B_QI");
            
            AddSimpleOp("LOAD_DR_A");
            AddSimpleOp("LOAD_A_DR");
            AddSimpleOp("LOAD_DR_B");
            AddSimpleOp("LOAD_B_DR");

            AddSimpleOp("LOAD_A_C");
            AddSimpleOp("LOAD_B_C");
            AddSimpleOp("LOAD_DR_C");
            AddSimpleOp("LOAD_QO_QI");

            AddSimpleOp("COMP_A_C");
            AddSimpleOp("COMP_B_C");
            AddSimpleOp("COMP_DR_C");

            // Eight registers, giving sixteen push and pull ops.
            AddPushPullOp("A");
            AddPushPullOp("B");
            AddPushPullOp("DR");
            AddPushPullOp("PC");
            AddPushPullOp("NA");
            AddPushPullOp("NC");
            AddPushPullOp("NT");
            AddPushPullOp("NL");
            
            AddSimpleOp("AND_A_C");
            AddSimpleOp("AND_B_C");
            
            AddSimpleOp("OR_A_C");
            AddSimpleOp("OR_B_C");

            AddSimpleOp("ADD_A_C");
            AddSimpleOp("ADD_B_C");
            AddSimpleOp("SUB_A_C");

            AddSimpleOp("AND_A_B");
            AddSimpleOp("OR_A_B");
            AddSimpleOp("ADD_A_B");

            AddSimpleOp("LOAD_QT_C");
            AddSimpleOp("LOAD_A_QA");
            AddSimpleOp("LOAD_QT_A");
            AddSimpleOp("LOAD_QT_B");

            AddSimpleOp("EQI_READ");
            AddSimpleOp("LOAD_DR_MEMQI");

            AddSimpleOp("MC_INC");
            AddSimpleOp("COMP_MC_C");
            AddSimpleOp("LSR8_B");
            AddSimpleOp("LSL8_B");
            AddSimpleOp("LSL14_B");
            AddSimpleOp("LSR20_A");

            AddSimpleOp("COMP_A_B");
            AddSimpleOp("WRITE_NEURON");
            AddSimpleOp("READ_NEURON");
        }
    }
}

/*
 * Holds one microcode step: the symbolic label, state, status bit and jump label, and the address
 * and codes that MicroCoreOp fills in when compiling.
 */
namespace RapidHDL
{
    public class MicroCoreInstruction
    {
        public string Label = "";

        public string ControlState = "";
        public string StatusBit = "";
        public string JumpToLabel = "";

        public int iAddress = 0;

        public int iControlCode = 0;
        public int iStatusCode = 0;
        public int iJumpToAddress = 0;

        public int iInstructionCode = 0;

    }
}

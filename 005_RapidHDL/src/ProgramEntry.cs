/*
 * Holds one program line: opcode and constant text, their numeric forms, addresses and line
 * number.
 */
namespace RapidHDL
{
	public class ProgramEntry
	{
		public string OpCode;
		public string Constant;

        public int LineNumber;
        public int iAddress;
        public int iOpCode;
        public int iConstant;
        public int iConstantAddress;

	}
}

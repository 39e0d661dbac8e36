/*
 * Builds a two-level ROM for a program. The program counter addresses a program ROM whose words
 * hold an instruction plus the address of a constant, and that address reads a second ROM that
 * holds the constant values.
 */
using System;
using RapidHDL;

namespace RapidHDL
{
    public class ProgramROM : Component
    {
        ProgramTable oProgram;
        public NodeVector O_IR;
        public NodeVector O_CONST;
        public NodeVector I_PC;

        public ProgramROM(Component poParentComponent, String psName, ProgramTable poProgram)
    :base(poParentComponent, psName)
        {
            oProgram = poProgram;
            O_IR = CreateNodeVector("IR_O", oProgram.IRWidth);
            O_CONST = CreateNodeVector("CONST_O", oProgram.ConstWidth);
            I_PC = CreateNodeVector("PC_I", oProgram.PCWidth);

        }
        public override void GenerateStructure()
        {


            // Each word holds IRWidth instruction bits below ConstAddrWidth constant-address bits.
            // With IRWidth 8 and ConstAddrWidth 4, bits 0 to 7 feed O_IR and bits 8 to 11 address
            // const_rom.
            ROM prog_rom = new ROM(this, "program_rom", oProgram.IRWidth + oProgram.ConstAddrWidth, oProgram.ProgramROM.Count);
            prog_rom.AddTable(oProgram.ProgramROM);

            ROM const_rom = new ROM(this, "const_rom", oProgram.ConstWidth, oProgram.ConstantROM.Count);
            const_rom.AddTable(oProgram.ConstantROM);

            const_rom.I_Address.Join(prog_rom.O_Value.Subset(this, oProgram.IRWidth, prog_rom.O_Value.Width - 1));

            O_IR.Join(prog_rom.O_Value.Subset(this, 0, oProgram.IRWidth - 1));
            O_CONST.Join(const_rom.O_Value);
            I_PC.Join(prog_rom.I_Address);


        }

    }
}

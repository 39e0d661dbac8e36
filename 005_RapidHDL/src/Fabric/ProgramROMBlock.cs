/*
 * Wraps a compiled microprogram as a block with a PC input and CONST and IR outputs. The
 * constructor compiles the embedded resource first, because the port widths come from the compiled
 * table. GenerateStructure later builds the ROM component and creates one node vector per port in
 * the parent component. It then links each port to its vector and joins the ROM's ports to those
 * vectors.
 */
namespace RapidHDL.Fabric
{
    public class ProgramROMBlock : Block
    {
        private ProgramTable oProgram;

        public ProgramROMBlock(string psName, MicroCoreTable poOpTable, string psFilePath) : base(psName, "PROG")
        {
            oProgram = new ProgramTable(poOpTable);
            oProgram.CompileResourceToROM(psFilePath);

            base.CreateInput("PC", oProgram.PCWidth);
            base.CreateOutput("CONST", oProgram.ConstWidth);
            base.CreateOutput("IR", oProgram.IRWidth);

        }

        internal override void GenerateStructure()
        {
            ProgramROM oPROM = new ProgramROM(this.ParentComponent, "prom_"+this.Name, oProgram);

            NodeVector nvPC = this.ParentComponent.CreateNodeVector("pc_I", this.Inputs["PC"].Width);
            this.Inputs["PC"].LinkNodeVector(nvPC);

            NodeVector nvConst = this.ParentComponent.CreateNodeVector("const_O", Outputs["CONST"].Width);
            this.Outputs["CONST"].LinkNodeVector(nvConst);

            NodeVector nvIR = this.ParentComponent.CreateNodeVector("ir_O", this.Outputs["IR"].Width);
            this.Outputs["IR"].LinkNodeVector(nvIR);

            oPROM.I_PC.Join(this.Inputs["PC"].NodeVector);
            oPROM.O_CONST.Join(this.Outputs["CONST"].NodeVector);
            oPROM.O_IR.Join(this.Outputs["IR"].NodeVector);
        }
    }


}

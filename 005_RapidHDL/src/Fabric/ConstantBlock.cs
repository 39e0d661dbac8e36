/*
 * Wraps a fixed value as a fabric block with one output, OUT, of the given width. The value and
 * width are only stored until GenerateStructure runs, which builds a Constant and links its output
 * nodes to OUT.
 */
namespace RapidHDL.Fabric
{
    /// <summary>
    /// A block permanently set to a single constant value
    /// </summary>
    public class ConstantBlock : Block
    {
        int iWidth;
        int iValue;

        //*****************************************************************************************
        public ConstantBlock(string psName, int piValue, int piWidth)
            : base(psName, "CONST")
        {
            this.iWidth = piWidth;
            this.iValue = piValue;

            this.CreateOutput("OUT", piWidth);
        }

        //*****************************************************************************************
        internal override void GenerateStructure()
        {
            Constant oConstant;

            // ParentComponent must already be set when this runs, because the Constant is created
            // under it.
            oConstant = new Constant(ParentComponent, "const_" + this.sName, this.iWidth, iValue);

            this.Outputs["OUT"].LinkNodeVector(oConstant.OutputNodes);
        }
    }
}

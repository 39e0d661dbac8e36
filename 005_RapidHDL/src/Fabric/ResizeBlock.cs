/*
 * Declares a block that copies an IN bus onto an OUT bus of another width, linking node vectors
 * created for each port.
 */
using System;

namespace RapidHDL.Fabric
{
    public class ResizeBlock : Block
    {
        // structure variables
        private Int32 iInputWidth;
        private Int32 iOutputWidth;

        public ResizeBlock(String psName, Int32 piInputWidth, Int32 piOutputWidth) :
            base(psName, "REG")
        {
            // structure variables
            iInputWidth = piInputWidth;
            iOutputWidth = piOutputWidth;

            CreateInput("IN", piInputWidth);
            CreateOutput("OUT", piOutputWidth);
        }

        internal override void GenerateStructure()
        {
            NodeVector nvInput = ParentComponent.CreateNodeVector(Name + "_DATA_I", iInputWidth);
            NodeVector nvOutput = ParentComponent.CreateNodeVector(Name + "_DATA_O", iOutputWidth);

            Inputs["IN"].LinkNodeVector(nvInput);
            Outputs["OUT"].LinkNodeVector(nvOutput);

            nvOutput.Join(nvInput);
            // For input width 4 and output width 8, output bits 4 through 7 are joined to constant
            // 0.
            if (iInputWidth < iOutputWidth)
                nvOutput[iInputWidth, iOutputWidth - 1].Join(0);
        }
    }
}

namespace RapidHDL.PipeLine
{
    using System;
    using RapidHDL;

    /// <summary>
    /// For each stage register, there can be some logic that uses the values of the register, and 
    /// the input of the stage, to transform its input and provide outputs
    /// </summary>
    public class StageLogic : Component
    {
        // dependency
        private StageRegister oSourceReg;

        // sites
        private NodeVector OutputData;
        private NodeVector OutputStall;

        // data
        private int iInputWidth;
        private int iOutputWidth;

        /// <summary>
        /// Keeps the register whose values this logic reads and the widths that size a Stage's data
        /// ports. No node vectors are created here.
        /// </summary>
        public StageLogic(Component poParentComponent, String psName, StageRegister poSourceRegister, int piInputWidth, int piOutputWidth)
            : base(poParentComponent, psName)
        {
            oSourceReg = poSourceRegister;
            iInputWidth = piInputWidth;
            iOutputWidth = piOutputWidth;
        }

        /// <summary>
        /// Read-only view of the stored input width. No setter is exposed.
        /// </summary>
        public int InputWidth
        {
            get { return iInputWidth; }
        }

        public int OutputWidth
        {
            get { return iOutputWidth; }
        }

        public override void GenerateStructure()
        {
        }
    }
}

/*
 * Creates node vectors DATA_I and DATA_O, each piWidth bits wide, for a pipeline buffer component
 * and keeps the clock component it is given.
 */
using System;


namespace RapidHDL.PipeLine
{
    public class Buffer : Component
    {
        // vectors
        public NodeVector InputNodes;
        public NodeVector OutputNodes;

        private ClockComponent oClock;
        private StageRegister oOutputStageRegister;

        public Buffer(Component poParentComponent, string psName, ClockComponent poClock, int piWidth, int piDepth
            )
            : base(poParentComponent, psName)
        {
            InputNodes = CreateNodeVector("DATA_I", piWidth);
            OutputNodes = CreateNodeVector("DATA_O", piWidth);

            oClock = poClock;

        }//constructor

        public override void GenerateStructure()
        {
        }//GenerateStructure
    }//class
}//namespace

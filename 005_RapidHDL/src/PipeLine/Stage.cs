/*
 * A component holding a StageLogic and two node vectors, DataIn and DataOut, whose widths come
 * from the logic's InputWidth and OutputWidth. The logic must therefore be non-null when the stage
 * is built.
 */
namespace RapidHDL.PipeLine
{
    public class Stage : Component
    {
        public NodeVector DataIn;
        public NodeVector DataOut;
        private StageLogic oStageLogic;
        private StageRegister oStageRegister;

        public Stage(Component poParentComponent, string psName, StageLogic poStageLogic) :
            base(poParentComponent, psName)
        {
            oStageLogic = poStageLogic;
            DataIn = CreateNodeVector("STAGE_DATA_I", oStageLogic.InputWidth);
            DataOut = CreateNodeVector("STAGE_DATA_O", oStageLogic.OutputWidth);
        }


        public void LinkDownstreamStage(Stage poDownstreamStage)
        {

        }

        public override void GenerateStructure()
        {

        }
    }
}

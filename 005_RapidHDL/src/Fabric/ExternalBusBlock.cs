/*
 * Exposes a pipeline register as a fabric block with handshake ports. IN and LATCH load data and
 * report STALL, while OUT and READY present the data and READ consumes it. GenerateStructure
 * builds the register and links each port to its side.
 */
namespace RapidHDL.Fabric
{
    /// <summary>
    /// External Bus Block
    /// </summary>
    public class ExternalBusBlock : Block
    {
        int iWidth;

        public ExternalBusBlock(string psName, int piWidth) :
        base(psName, "BUS")
        {
            iWidth = piWidth;
            CreateInput("IN", piWidth);
            CreateControlInput("LATCH");
            CreateStatusOutput("STALL");
            CreateOutput("OUT", piWidth);
            CreateControlInput("READ");
            CreateStatusOutput("READY");
        }

        internal override void GenerateStructure()
        {
            PipelineStage oPipe = new PipelineStage(ParentComponent, "pipe_" + Name, Clock, Reset, iWidth);

            Inputs["IN"].LinkNodeVector(oPipe.InputBus.Data);		
            ControlInputs["LATCH"].LinkNodeVector(oPipe.InputBus.DataReady);
            StatusOutputs["STALL"].LinkNodeVector(oPipe.InputBus.Stall);	
            Outputs["OUT"].LinkNodeVector(oPipe.OutputBus.Data);
            StatusOutputs["READY"].LinkNodeVector(oPipe.OutputBus.DataReady);
            
            NodeVector oRead = ParentComponent.CreateNodeVector("pipe_" + Name + "_read", 1);	
            // The output side stalls while READ is low, so data stays held until a reader asserts
            // READ.
            oPipe.OutputBus.Stall.Join(!oRead);
            ControlInputs["READ"].LinkNodeVector(oRead);
        }
    }
}

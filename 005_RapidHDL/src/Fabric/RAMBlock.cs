/*
 * Exposes a RAM component as a fabric block with DATA_IN, ADDRESS, DATA_OUT and a WRITE control,
 * where the address width comes from Conversion.MinBitWidth of the depth.
 */
namespace RapidHDL.Fabric {
public class RAMBlock : Block {
    private int iWidth;
    private bool bRisingEdge;
    private int iDepth;

    public RAMBlock(string psName,int piWidth,int piDepth,bool pbRisingEdge):base(psName,"RAM") {
        iWidth=piWidth;
        iDepth=piDepth;
        bRisingEdge=pbRisingEdge;

        CreateInput("DATA_IN",piWidth);
        CreateInput("ADDRESS",Conversion.MinBitWidth(piDepth));
        CreateOutput("DATA_OUT",piWidth);
        CreateControlInput("WRITE");
    }
    internal override void GenerateStructure() {
 

        RAM oRAM=new RAM(ParentComponent,"ram_"+sName,this.Clock,iWidth,iDepth,bRisingEdge);

        Inputs["DATA_IN"].LinkNodeVector(oRAM.I_DATA);
        Inputs["ADDRESS"].LinkNodeVector(oRAM.I_ADDRESS);
        Outputs["DATA_OUT"].LinkNodeVector(oRAM.O_DATA);
        // ENABLE and READ are tied to constant 1, so only WRITE is driven from outside the block.
        oRAM.I_ENABLE.Join(1);
        ControlInputs["WRITE"].LinkNodeVector(oRAM.I_WRITE);
        oRAM.I_READ.Join(1);
    }
}

}

/*
 * Concatenates any number of input ports into one output port. The constructor declares IN1..INn
 * at the given widths and OUT at their summed width. GenerateStructure then links each input to a
 * fresh node vector joined onto a slice of the output.
 */
namespace RapidHDL.Fabric {
public class CombineBlock : Block {
    private int iInputs=0;
    private int iOutputWidth=0;
    
    public CombineBlock(string psName,params int[] piWidths):base(psName,"COMBINE") {
        foreach(int iWidth in piWidths) {
            iInputs++;
            string sName="IN"+iInputs.ToString();
            CreateInput(sName,iWidth);
            iOutputWidth+=iWidth;
        }
        CreateOutput("OUT",iOutputWidth);
    }
    internal override void GenerateStructure() {
        NodeVector nvOutput=ParentComponent.CreateNodeVector(Name+"_DATA_O",iOutputWidth);
        Output oOutput=Outputs["OUT"];
        oOutput.LinkNodeVector(nvOutput);
        int iWidthUsed=0;
        for (int i=1;i<=iInputs;i++) {
            string sName="IN"+i.ToString();
            Input oCurInput=Inputs[sName];
            NodeVector nvCurInputNodes=ParentComponent.CreateNodeVector(Name+"_DATA"+i.ToString()+"_I",oCurInput.Width);
            oCurInput.LinkNodeVector(nvCurInputNodes);
            // Inputs fill the output from bit 0 upward in argument order; for example, widths 3
            // and 2 put IN1 on bits 0..2 and IN2 on bits 3..4.
            oOutput.NodeVector[iWidthUsed,iWidthUsed+oCurInput.Width-1].Join(nvCurInputNodes);
            iWidthUsed+=oCurInput.Width;
        }
    }
}
}

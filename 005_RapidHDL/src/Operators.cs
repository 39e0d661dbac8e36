/*
 * Helpers that build small logic networks inside a given component and return the result as a node
 * vector, plus a Bus that packs named node vectors into one wide vector. Each helper asks the
 * component for fresh unique names, creates a gate or constant child, and wires the inputs into
 * consecutive bit slices of the gate input. It then hands back a new output vector so calls can be
 * nested, as EQ does with AND and CONST.
 */
namespace RapidHDL {
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sub-vectors are packed from the top bit down: iStartIdx starts at width-1, and each
/// AddNodeVector claims the next Width bits below it.
/// </summary>
public class Bus {
    public NodeVector BusNodes;
    private int iWidth;
    private List<NodeVector> NodeVectors;
    private Dictionary<string,NodeVector> NodeVectorsByName;
    private Component oParentComponent;
    private string sBusName;
    private int iStartIdx;
    private int iEndIdx;

    /// <summary>
    /// BusNodes is created at full width right away; all names are prefixed with the bus name and
    /// made unique by the parent component.
    /// </summary>
    public Bus(Component poParentComponent,string psName,int piWidth) {
        NodeVectors=new List<NodeVector>();
        NodeVectorsByName=new Dictionary<string,NodeVector>();
        iWidth=piWidth;
        oParentComponent=poParentComponent;
        sBusName=psName;
        BusNodes=CreateNodeVector("all",piWidth);
        iStartIdx=piWidth-1;
    }

    public NodeVector CreateNodeVector(string psName,int piWidth) {
        string sName=oParentComponent.NewNodeVectorName(sBusName+"_"+psName);
        return oParentComponent.CreateNodeVector(sName,piWidth);
    }

    public NodeVector DefineNodeVector(string psName,int piWidth) {
        NodeVector oNodeVector=CreateNodeVector(psName,piWidth);
        AddNodeVector(oNodeVector,psName);
        return oNodeVector;
    }

    /// <summary>
    /// For an 8-bit bus, adding a 3-bit vector and then a 2-bit one connects them to bits 7..5 and
    /// 4..3, leaving iStartIdx at 2.
    /// </summary>
    public void AddNodeVector(NodeVector poNodeVector,string psName) {
        NodeVectors.Add(poNodeVector);
        // Reusing a name repoints the name lookup to the new vector, but the earlier vector stays
        // in the position list and keeps its bus bits.
        if (NodeVectorsByName.ContainsKey(psName)) {
            NodeVectorsByName[psName]=poNodeVector;
        }
        else {
            NodeVectorsByName.Add(psName,poNodeVector);
        }
        BusNodes.ConnectSubset(iStartIdx,iStartIdx-poNodeVector.Width+1,poNodeVector,0,poNodeVector.Width-1);
        iStartIdx-=poNodeVector.Width;
    }

    public NodeVector GetNodeVector(string psName) {
        if (NodeVectorsByName.ContainsKey(psName)) {
            return NodeVectorsByName[psName];
        }
        else
            throw new Exception("Node vector named '"+psName+"' does not exist in bus named "+Name);
    }

    /// <summary>
    /// Positions count in order of addition, starting at 0 for the topmost slice.
    /// </summary>
    public NodeVector GetNodeVector(int piPosition) {
        if (piPosition>=0 && piPosition<NodeVectors.Count)
            return NodeVectors[piPosition];
        else 
            throw new Exception("Node vector positioned at "+piPosition.ToString()+" does not exist in bus named "+Name);
    }

    public NodeVector this[string psName] {
        get {
            return GetNodeVector(psName);
        }
    }

    public string Name {
        get {
            return sBusName;
        }
    }
}

public static class Operators {

    /// <summary>
    /// Appends a constant of minimal width for piConstant as the last operand, so EQ(c,5,a)
    /// compares a with 5.
    /// </summary>
    public static NodeVector EQ(Component poComponent,int piConstant,params NodeVector[] pnvsIn) {
        NodeVector[] nvsTemp=new NodeVector[pnvsIn.Length+1];
        Array.Copy(pnvsIn,nvsTemp,pnvsIn.Length);
        nvsTemp[pnvsIn.Length]=CONST(poComponent,piConstant);
        return EQ(poComponent,nvsTemp);
    }

    /// <summary>
    /// Compares the first vector with each later one, so EQ(c,a,b,d) builds a==b and a==d. Two or
    /// more comparisons are packed into a vector and ANDed down to one bit, while a single
    /// comparison is copied into a 1-bit vector. At least two vectors are expected, since the
    /// single-comparison branch reads the first list entry.
    /// </summary>
    public static NodeVector EQ(Component poComponent,params NodeVector[] pnvsIn) {
        ArrayList oCompareEqs=new ArrayList();

        NodeVector nv1=pnvsIn[0];       
        int iIdx=0;
        // The first iteration only sets nv1 to the first vector and creates nothing.
        foreach (NodeVector nv2 in pnvsIn) {
            if (iIdx>0) {
                string sName=poComponent.NewComponentName("compare_"+nv1.Name+"_"+nv2.Name);
                CompareEqual oCompareEq=new CompareEqual(poComponent,sName,nv1.Width,nv2.Width);

                oCompareEq.InputNodesA.Connection=nv1;
                oCompareEq.InputNodesB.Connection=nv2;
                oCompareEqs.Add(oCompareEq);
            }
            else {
                nv1=nv2;
            }
            iIdx++;
        }
        if (oCompareEqs.Count>1) {
            string sName=poComponent.NewNodeVectorName("compare_"+nv1.Name+"_all");
            NodeVector nvOut=new NodeVector(poComponent,sName,oCompareEqs.Count);
           
            int iIdxCount=0;
            foreach (CompareEqual oEq in oCompareEqs) {
                // Comparison k drives bit k of nvOut, which then feeds the AND.
                oEq.Output.ConnectSubset(nvOut,iIdxCount,iIdxCount);
                iIdxCount++;
            }
            return AND(poComponent,nvOut);
        }
        else {            
            string  sName=poComponent.NewNodeVectorName("compare_"+nv1.Name+"_out");
            CompareEqual oEq=(CompareEqual)oCompareEqs[0];
            NodeVector nvOut=new NodeVector(poComponent,sName,1);
            nvOut.Connection=oEq.Output;
            return nvOut;
        }
    }    

    /// <summary>
    /// Applies a bitwise NOT over all inputs concatenated from bit 0 upward in argument order, with
    /// an output width equal to the sum. For example, a 3-bit a and a 2-bit b give 5 bits, with a
    /// on 0..2. The output name comes from the last input.
    /// </summary>
    public static NodeVector NOT(Component poComponent,params NodeVector[] pnvsIn) {
        string sOutputName="out";
        int iCollectedWidths=0;
        foreach (NodeVector nvCurIn in pnvsIn) {
            iCollectedWidths+=nvCurIn.Width;
            sOutputName=nvCurIn.Name;
        }
        string sName=poComponent.NewComponentName("not");
        NotGate oNotGate=new NotGate(poComponent,sName,iCollectedWidths);
        sName=poComponent.NewNodeVectorName("not_"+sOutputName);
        NodeVector nvOut=poComponent.CreateNodeVector(sName,iCollectedWidths);
        oNotGate.OutputNodes.Connection=nvOut;
        int iCurBitOut=0;
        foreach(NodeVector nvCurIn in pnvsIn) {
            nvCurIn.ConnectSubset(oNotGate.InputNodes,iCurBitOut,iCurBitOut+nvCurIn.Width-1);
            iCurBitOut+=nvCurIn.Width;
        }
        return nvOut;
    }
    
    /// <summary>
    /// Reduces every bit of every input to a single OR output bit; inputs are packed into the gate
    /// input in the same way as in NOT.
    /// </summary>
    public static NodeVector OR(Component poComponent,params NodeVector[] pnvsIn) {
        string sOutputName=pnvsIn[0].Name;

        int iCollectedWidths=0;
        foreach (NodeVector nvCurIn in pnvsIn) {
            iCollectedWidths+=nvCurIn.Width;
        }
        string sName=poComponent.NewComponentName("or");
        OrGate oOrGate=new OrGate(poComponent,sName,iCollectedWidths);
        sName=poComponent.NewNodeVectorName(oOrGate.Name+"_out");
        NodeVector nvOut=poComponent.CreateNodeVector(sName,1);
        nvOut.Connection=oOrGate.OutputNodes;
        int iCurBitOut=0;
        foreach(NodeVector nvCurIn in pnvsIn) {
            nvCurIn.ConnectSubset(oOrGate.InputNodes,iCurBitOut,iCurBitOut+nvCurIn.Width-1);
            iCurBitOut+=nvCurIn.Width;
        }
        return nvOut;
    }

    /// <summary>
    /// Works like OR but with an AND gate, whose name includes the first input's name.
    /// </summary>
    public static NodeVector AND(Component poComponent,params NodeVector[] pnvsIn) {
        string sOutputName=pnvsIn[0].Name;

        int iCollectedWidths=0;
        foreach (NodeVector nvCurIn in pnvsIn) {
            iCollectedWidths+=nvCurIn.Width;
        }
        string sName=poComponent.NewComponentName("and_"+sOutputName);
        AndGate oAndGate=new AndGate(poComponent,sName,iCollectedWidths);
        sName=poComponent.NewNodeVectorName(oAndGate.Name+"_out");
        NodeVector nvOut=poComponent.CreateNodeVector(sName,1);
        nvOut.Connection=oAndGate.OutputNodes;
        int iCurBitOut=0;
        foreach(NodeVector nvCurIn in pnvsIn) {
            nvCurIn.ConnectSubset(oAndGate.InputNodes,iCurBitOut,iCurBitOut+nvCurIn.Width-1);
            iCurBitOut+=nvCurIn.Width;
        }
        return nvOut;
    }

    /// <summary>
    /// The width comes from Conversion.MinBitWidth of the value.
    /// </summary>
    public static NodeVector CONST(Component poComponent,int piValue) {
        return CONST(poComponent,piValue,Conversion.MinBitWidth(piValue));
    }
    public static NodeVector CONST(Component poComponent,int piValue,int piWidth) {
        string sName=poComponent.NewComponentName("const_"+piValue.ToString());
        Constant oConst=new Constant(poComponent,sName,piWidth,piValue);
        sName=poComponent.NewNodeVectorName(oConst.Name+"_out");
        NodeVector nvOut=poComponent.CreateNodeVector(sName,piWidth);
        nvOut.Connection=oConst.OutputNodes;
        return nvOut;
    }

    /// <summary>
    /// Returns the same vector when the widths match, and a zero-padded vector when the target is
    /// wider. Otherwise it returns a new vector connected to bits 0 through piWidth-1 of the input;
    /// for example, going from 8 bits to 4 keeps bits 0..3.
    /// </summary>
    public static NodeVector RESIZE(Component poComponent,NodeVector pnvIn,int piWidth) {
        if (pnvIn.Width==piWidth) return pnvIn;
        else if (pnvIn.Width<piWidth) return pnvIn.PadZero(poComponent,piWidth);
        else {
            string sNewName=poComponent.NewNodeVectorName(pnvIn.Name+"_trunc_"+piWidth.ToString());
            NodeVector nvNew=poComponent.CreateNodeVector(sNewName,piWidth);
            nvNew.ConnectSubset(pnvIn,0,piWidth-1);
            return nvNew;
        }
    }
}
}

/*
 * Builds a prioritized assignment to one output vector from a default input plus (selector, input)
 * pairs added by AddAssignment. Selectors that feed the same input are grouped together. Inputs
 * and InputSelectors are parallel lists, with the default at index 0. GenerateStructure wires the
 * selectors into a priority encoder whose result drives a mux over the inputs. It can also pass
 * the mux result through a plain or resettable register configured by RegisterOutput.
 * AddAssignment and RegisterOutput must therefore be called before GenerateStructure, which reads
 * their state once.
 */
namespace RapidHDL {
using System;
using System.Collections;

class AssignmentMux : Component {
/// <summary>
/// Null means the output is combinational; RegisterOutput sets it so that GenerateStructure inserts
/// a register.
/// </summary>
private ClockComponent oClock=null;
private bool bRisingEdge=true;
private Node ndEnable=null;
/// <summary>
/// Every selector added so far, consulted only to detect the same selector being added twice.
/// </summary>
private ArrayList SelectionBits;
private ArrayList Inputs;
/// <summary>
/// Entry i lists the selector vectors for Inputs[i]; entry 0 belongs to the default and gains
/// members only when a selector is paired with an input connected to the default.
/// </summary>
private ArrayList InputSelectors; // maps an input to a list of selectors
private NodeVector nvDefault;
/// <summary>
/// When nvResetTo is non-null, GenerateStructure builds a ResetReg and connects nvResetTo and
/// nvResetIn to its ResetTo and ResetIn.
/// </summary>
private NodeVector nvResetTo;
private NodeVector nvResetIn;
public NodeVector OutputNodes;


/// <summary>
/// The default vector becomes input 0, and OutputNodes (DATA_O) is created at iWidth bits; narrower
/// inputs are later zero-padded to that width.
/// </summary>
public AssignmentMux(Component poParentComponent,string psName,int iWidth,NodeVector pnvDefault) : base(poParentComponent,psName) {
    SelectionBits=new ArrayList();
    Inputs=new ArrayList();
    InputSelectors=new ArrayList();
    nvDefault=pnvDefault;
    Inputs.Add(nvDefault); 
    InputSelectors.Add(new ArrayList()); //Default has no selections
    OutputNodes=CreateNodeVector("DATA_O",iWidth);
}

/// <summary>
/// Every overload ends in the five-argument form; omitted arguments mean no reset and no enable,
/// and the single-argument form also picks the rising edge.
/// </summary>
public void RegisterOutput(ClockComponent poClock,bool pbRisingEdge) {
    RegisterOutput(poClock,pbRisingEdge,null,null);
}

public void RegisterOutput(ClockComponent poClock,bool pbRisingEdge,NodeVector pnvResetTo,NodeVector pnvResetIn) {
    RegisterOutput(poClock,pbRisingEdge,pnvResetTo,pnvResetIn,null);
}

public void RegisterOutput(ClockComponent poClock) {
    RegisterOutput(poClock,true,null,null);
}

/// <summary>
/// Only stores the settings; they take effect when GenerateStructure runs.
/// </summary>
public void RegisterOutput(ClockComponent poClock,bool pbRisingEdge,NodeVector pnvResetTo,NodeVector pnvResetIn,Node pndEnable) {
    oClock=poClock;
    bRisingEdge=pbRisingEdge;
    ndEnable=pndEnable;
    nvResetTo=pnvResetTo;
    nvResetIn=pnvResetIn;
}

/// <summary>
/// Records that poInput drives the output when poSelectionNode is high. If poInput is connected to
/// an input already recorded, the default included, the selector joins that input's list instead of
/// adding a new mux input. This lets several selectors share one input.
/// </summary>
public void AddAssignment(NodeVector poSelectionNode,NodeVector poInput) {
    // Adding the same selector twice breaks into the debugger and reports a debug failure, but the
    // method does not return early.
    if (SelectionBits.Contains(poSelectionNode)) {
        System.Diagnostics.Debugger.Break();
        System.Diagnostics.Debug.Fail(poSelectionNode.HirarchicalName+" is being added twice to the same assignment.");
    }
    SelectionBits.Add(poSelectionNode);
    ArrayList oSelectors;
        
    bool bMatchFound=false;
    int iMatchIdx=0;
    // Searches the inputs in order and takes the first connected match; InputSelectors.Count
    // equals Inputs.Count because both lists grow together.
    for (int i=0; i<InputSelectors.Count; i++) {
        NodeVector nvInput=(NodeVector)Inputs[i];
        if (nvInput.IsNodeVectorConnected(poInput)) {
            bMatchFound=true;
            iMatchIdx=i;
            break;
        }
    }    

    if (bMatchFound) {
        //Add to existing match
        oSelectors=(ArrayList)InputSelectors[iMatchIdx];    
        oSelectors.Add(poSelectionNode);
    }
    else {
        //Add a new input/selectors pair
        oSelectors=new ArrayList();
        oSelectors.Add(poSelectionNode);
        InputSelectors.Add(oSelectors);
        Inputs.Add(poInput);
    }
    
}

public override void GenerateStructure() {
    // nvTemp carries the selected value; it feeds the register input when a clock is set, or
    // becomes the output directly otherwise.
    NodeVector nvTemp=CreateNodeVector("out",OutputNodes.Nodes.Count);
    if (oClock!=null) {
        // Without a reset value a RegisterComponent is used; with one, a ResetReg is used. The
        // enable port is requested only when an enable node was given.
        if (nvResetTo==null) {
            RegisterComponent oOutReg=new RegisterComponent(this,"out_reg",oClock,OutputNodes.Nodes.Count,bRisingEdge,(ndEnable!=null));
            if (ndEnable!=null) oOutReg.EnableNodes[0].Net.Connect(ndEnable.Net);
            oOutReg.InputNodes.Connection=nvTemp;
            OutputNodes.Connection=oOutReg.OutputNodes;
        }
        else {
            ResetReg poRegister=new ResetReg(this,"out_reg",oClock,OutputNodes.Nodes.Count, bRisingEdge,(ndEnable!=null),false);
            if (ndEnable!=null) poRegister.EnableNodes[0].Net.Connect(ndEnable.Net);
            poRegister.InputNodes.Connection=nvTemp;
            OutputNodes.Connection=poRegister.OutputNodes;
            poRegister.ResetTo.Connection=nvResetTo;
            poRegister.ResetIn.Connection=nvResetIn;
            
        }
    }
    else {
        OutputNodes.Connection=nvTemp;
    }

 
    // With no assignments only the default is present, so it is wired straight to nvTemp and no
    // encoder or mux is built.
    if (Inputs.Count==1) {
        if (nvDefault==null) {
            System.Diagnostics.Debugger.Break();
            System.Diagnostics.Debug.Fail(this.HirarchicalName+" has no inputs");
        }
        else {
            nvTemp.ConnectNodeVector((NodeVector)Inputs[0]);
            return;
        }
    }
    int iDefaultInputIdx=0;

    // The select width is sized for the largest input index, Inputs.Count-1, while the encoder has
    // one request bit per input.
    int iSelectBitWidth=Conversion.MinBitWidth(Inputs.Count-1);
    PriorityEncoder oPriorityEncoder=new PriorityEncoder(this,"encoder",Inputs.Count,iSelectBitWidth);
   
    Mux oPickOutputMux=new Mux(this,"mux",OutputNodes.Nodes.Count,Inputs.Count);
    oPickOutputMux.SelectNodes.Connection=oPriorityEncoder.OutputNodes;
    // Mux input i and encoder bit i both correspond to Inputs[i], so the encoder output selects
    // the matching mux input.
    for (int i=0;i<Inputs.Count;i++) {
        if (i==iDefaultInputIdx) {
            // Encoder bit 0 is tied to constant 1, so when no selector is high the encoder still
            // has a request and the mux falls back to the default.
            oPickOutputMux.InputNodes[i].Connection=nvDefault.PadZero(this,OutputNodes.Nodes.Count);
            oPriorityEncoder.InputNodes.ConnectSubset(0,0,Operators.CONST(this,1,1),0,0);
        }
        else {
            NodeVector nvInput=(NodeVector)Inputs[i];
            oPickOutputMux.InputNodes[i].Connection=nvInput.PadZero(this,OutputNodes.Nodes.Count);
            ArrayList oInputSelector=(ArrayList)InputSelectors[i];
            NodeVector nvEncoderInput=new NodeVector(this,"sel_input_"+i.ToString(),1);
            oPriorityEncoder.InputNodes.ConnectSubset(i,i,nvEncoderInput,0,0);
            // A lone selector drives its encoder bit directly, and several selectors for the same
            // input are ORed. In the test, input 1 has sel_c and sel_b, which gives OrGate
            // selector_1 with two inputs.
            if (oInputSelector.Count==1) {
                NodeVector nvCurSelector=(NodeVector)oInputSelector[0];
                nvEncoderInput.Connection=nvCurSelector;
            }
            else {
                OrGate oInputGatherGate=new OrGate(this,"selector_"+i.ToString(),oInputSelector.Count);
                nvEncoderInput.Connection=oInputGatherGate.OutputNodes;
                for (int j=0;j<oInputSelector.Count;j++) {
                    NodeVector nvCurSelector=(NodeVector)oInputSelector[j];
                    nvCurSelector.ConnectSubset(0,0,oInputGatherGate.InputNodes,j,j);
                }
            }
        }
    }
    nvTemp.Connection=oPickOutputMux.OutputNodes;
}

/// <summary>
/// Test fixture with four 1-bit selector sources and three constants; pass_b is connected to c_b's
/// output so that sel_c and sel_b end up sharing one mux input.
/// </summary>
protected override Component TestBuildStructure(Component poTopComponent,string psTestName) {
    NodeVector nvSelectA=poTopComponent.CreateNodeVector("sel_a",1,NodeFlowType.Source);
    NodeVector nvSelectB=poTopComponent.CreateNodeVector("sel_b",1,NodeFlowType.Source);
    NodeVector nvSelectC=poTopComponent.CreateNodeVector("sel_c",1,NodeFlowType.Source);
    NodeVector nvSelectD=poTopComponent.CreateNodeVector("sel_d",1,NodeFlowType.Source);
    NodeVector nvAltB=poTopComponent.CreateNodeVector("pass_b",2);
    Constant oConstA=new Constant(poTopComponent,"c_a","001");
    Constant oConstB=new Constant(poTopComponent,"c_b","11");
    nvAltB.Connection=oConstB.OutputNodes;
    Constant oConstDefault=new Constant(poTopComponent,"c_def","101");

    AssignmentMux oMux=new AssignmentMux(poTopComponent,"testAssign",3,oConstDefault.OutputNodes);
    // sel_d pairs with the default itself and joins input 0's selector list. The inputs end up as
    // 0 default, 1 pass_b (sel_c, sel_b) and 2 c_a (sel_a).
    oMux.AddAssignment(nvSelectD,oConstDefault.OutputNodes);
    oMux.AddAssignment(nvSelectC,nvAltB);
    oMux.AddAssignment(nvSelectB,oConstB.OutputNodes);
    oMux.AddAssignment(nvSelectA,oConstA.OutputNodes);

    return oMux;
}
/// <summary>
/// Each case string sets sel_a, sel_b, sel_c and sel_d from its characters in that order, then
/// compares the output text. The first mismatch is returned as a message, and an empty string means
/// all cases passed.
/// </summary>
protected override string TestComponent(Clock poClock,Component poTestComponent,string psTestName) {
    poTestComponent.SimulationStabilizeComponent();
    string sErr;
    AssignmentMux oAssignMux=(AssignmentMux)poTestComponent;
    NodeVector nvSelectA=poTestComponent.ParentComponent.GetNodeVector(".sel_a");
    NodeVector nvSelectB=poTestComponent.ParentComponent.GetNodeVector(".sel_b");
    NodeVector nvSelectC=poTestComponent.ParentComponent.GetNodeVector(".sel_c");
    NodeVector nvSelectD=poTestComponent.ParentComponent.GetNodeVector(".sel_d");

    string sInput;
    string sExpected;
    /////////////////////////////
    sInput="1000";
    // Only sel_a is high, which selects c_a, 001.
    sExpected="001";
    sErr=sInput+" -> "+sExpected;
    nvSelectA.SimulatedNodeVectorAsString=sInput[0].ToString();
    nvSelectB.SimulatedNodeVectorAsString=sInput[1].ToString();
    nvSelectC.SimulatedNodeVectorAsString=sInput[2].ToString();
    nvSelectD.SimulatedNodeVectorAsString=sInput[3].ToString();

    PriorityEncoder oEncoder=(PriorityEncoder)oAssignMux.GetComponent("encoder");
    // selector_1 exists only because input 1 has two selectors.
    OrGate oGate=(OrGate)oAssignMux.GetComponent("selector_1");
    Mux oMux=(Mux)oAssignMux.GetComponent("mux");
    Constant oConstA=(Constant)poTestComponent.ParentComponent.GetComponent("c_a");

    System.Console.WriteLine("Encoder "+oEncoder.InputNodes.ToString()+" -> "+oEncoder.OutputNodes.ToString());
    System.Console.WriteLine("Or Gate "+oGate.InputNodes.ToString()+" -> "+oGate.OutputNodes.ToString());
    System.Console.WriteLine("Mux 0:"+oMux.InputNodes[0].ToString()+" 1:"+oMux.InputNodes[1].ToString()+" 2:"+oMux.InputNodes[2].ToString()+" Sel:"+oMux.SelectNodes.ToString()+" -> "+oMux.OutputNodes.ToString());
    System.Console.WriteLine("Constant A -> "+oConstA.OutputNodes.ToString());
    if (oAssignMux.OutputNodes.NodeVectorAsString!=sExpected)
        return sErr+" GOT "+oAssignMux.OutputNodes.NodeVectorAsString;
        /////////////////////////////
    sInput="1101";
    // sel_a, sel_b and sel_d are all high and c_a's value is expected, so input 2, added last,
    // takes priority over input 1.
    sExpected="001";
    sErr=sInput+" -> "+sExpected;
    nvSelectA.SimulatedNodeVectorAsString=sInput[0].ToString();
    nvSelectB.SimulatedNodeVectorAsString=sInput[1].ToString();
    nvSelectC.SimulatedNodeVectorAsString=sInput[2].ToString();
    nvSelectD.SimulatedNodeVectorAsString=sInput[3].ToString();
    if (oAssignMux.OutputNodes.NodeVectorAsString!=sExpected)
        return sErr+" GOT "+oAssignMux.OutputNodes.NodeVectorAsString;
        /////////////////////////////
    sInput="0010";
    // Only sel_c is high, which selects c_b through pass_b; its two bits 11 are zero-padded to the
    // 3-bit output as 011.
    sExpected="011";
    sErr=sInput+" -> "+sExpected;
    nvSelectA.SimulatedNodeVectorAsString=sInput[0].ToString();
    nvSelectB.SimulatedNodeVectorAsString=sInput[1].ToString();
    nvSelectC.SimulatedNodeVectorAsString=sInput[2].ToString();
    nvSelectD.SimulatedNodeVectorAsString=sInput[3].ToString();

    System.Console.WriteLine("Encoder "+oEncoder.InputNodes.ToString()+" -> "+oEncoder.OutputNodes.ToString());
    System.Console.WriteLine("Or Gate "+oGate.InputNodes.ToString()+" -> "+oGate.OutputNodes.ToString());
    System.Console.WriteLine("Mux 0:"+oMux.InputNodes[0].ToString()+" 1:"+oMux.InputNodes[1].ToString()+" 2:"+oMux.InputNodes[2].ToString()+" Sel:"+oMux.SelectNodes.ToString()+" -> "+oMux.OutputNodes.ToString());
    System.Console.WriteLine("Constant A -> "+oConstA.OutputNodes.ToString());

    if (oAssignMux.OutputNodes.NodeVectorAsString!=sExpected)
        return sErr+" GOT "+oAssignMux.OutputNodes.NodeVectorAsString;
        /////////////////////////////
    sInput="0100";
    sExpected="011";
    sErr=sInput+" -> "+sExpected;
    nvSelectA.SimulatedNodeVectorAsString=sInput[0].ToString();
    nvSelectB.SimulatedNodeVectorAsString=sInput[1].ToString();
    nvSelectC.SimulatedNodeVectorAsString=sInput[2].ToString();
    nvSelectD.SimulatedNodeVectorAsString=sInput[3].ToString();
    if (oAssignMux.OutputNodes.NodeVectorAsString!=sExpected)
        return sErr+" GOT "+oAssignMux.OutputNodes.NodeVectorAsString;
            /////////////////////////////
    sInput="0000";
    // With no selector high only the constant encoder bit 0 is set, so the default 101 appears.
    sExpected="101";
    sErr=sInput+" -> "+sExpected;
    nvSelectA.SimulatedNodeVectorAsString=sInput[0].ToString();
    nvSelectB.SimulatedNodeVectorAsString=sInput[1].ToString();
    nvSelectC.SimulatedNodeVectorAsString=sInput[2].ToString();
    nvSelectD.SimulatedNodeVectorAsString=sInput[3].ToString();
    if (oAssignMux.OutputNodes.NodeVectorAsString!=sExpected)
        return sErr+" GOT "+oAssignMux.OutputNodes.NodeVectorAsString;
                /////////////////////////////
    sInput="0001";
    // With only sel_d high the output is still the default, since sel_d was grouped with input 0.
    sExpected="101";
    sErr=sInput+" -> "+sExpected;
    nvSelectA.SimulatedNodeVectorAsString=sInput[0].ToString();
    nvSelectB.SimulatedNodeVectorAsString=sInput[1].ToString();
    nvSelectC.SimulatedNodeVectorAsString=sInput[2].ToString();
    nvSelectD.SimulatedNodeVectorAsString=sInput[3].ToString();
    if (oAssignMux.OutputNodes.NodeVectorAsString!=sExpected)
        return sErr+" GOT "+oAssignMux.OutputNodes.NodeVectorAsString;
    return "";
   }

}
}

using System;
using System.Collections;
using System.Collections.Generic;
namespace RapidHDL
{
    public class Component
    {
        private string sComponentTypeId;
        private RapidHardware oRapidHardware;
        protected Component oParentComponent;
        private string sName;
        protected int iHirarchyLevel;

        private double dCombinationalDelay;
        private Hashtable oNodeVectors;
        private Hashtable oComponents;
        private Hashtable oSinkNodeVectors;
        private Hashtable oSourceNodeVectors;
        private Hashtable oPassThroughNodeVectors;

        public ArrayList InputNodeVectors;
        public ArrayList OutputNodeVectors;
        public ArrayList ConnectionOnlyNodeVectors;
        public ArrayList RedundantNodeVectors;

        private bool bLockComponentList = false;

        private SimulationState eSimulationStateOutput;

        private ComponentVerilog oComponentVerilog;

        private EventNode oEventNodeStabilize;
        protected bool IsComponentWellFormed;
        protected bool IsComponentCheckingForWellFormed;

        private bool bRegisteredComponent;

        //  trace stuff
        private bool bTrace;
        internal ArrayList TraceList;

        public Component(Component poParentComponent, string psName)
        {
            Initialize();
            oParentComponent = poParentComponent;
            oRapidHardware = oParentComponent.RapidHardware;
            sName = psName;
            oParentComponent.AddComponent(psName, this);
            iHirarchyLevel = oParentComponent.HirarchyLevel + 1;

            bTrace = false;
        }

        public Component(RapidHardware poRapidHardware, string psName)
        {
            Initialize();
            oRapidHardware = poRapidHardware;
            sName = psName;
            oParentComponent = null;
            iHirarchyLevel = 1;
        }

        private void Initialize()
        {
            dCombinationalDelay = 0.0;
            oNodeVectors = new Hashtable();
            oComponents = new Hashtable();
            oSinkNodeVectors = new Hashtable();
            oSourceNodeVectors = new Hashtable();
            oPassThroughNodeVectors = new Hashtable();
            oComponentVerilog = new ComponentVerilog(this);
            eSimulationStateOutput = SimulationState.Stable;
            bRegisteredComponent = false;
            IsComponentWellFormed = false;
            IsComponentCheckingForWellFormed = false;

            //  this setups the component type variable
            //  it concantinates the namespace and 
            //  class name for the type usefull in indentifying
            //  duplicated components
            sComponentTypeId = GetType().ToString();         // returns something like RapidHDL.ComponentAdder
            sComponentTypeId = sComponentTypeId.Replace(".", "");
            // Drops the first 8 characters of the type name once dots are removed, so
            // "RapidHDLComponentAdder" becomes "ComponentAdder"; a type outside this namespace
            // would lose part of its own name.
            sComponentTypeId = sComponentTypeId.Remove(0, 8);
            sComponentTypeId = "rhdl_" + sComponentTypeId;
        }

        public void AddComponent(string psName, Component poComponent)
        {
            if (bLockComponentList)
                System.Diagnostics.Debug.Fail("Child component is trying to add compoent to a parent");
            Components.Add(psName, poComponent);
        }


        public NodeVector CreateNodeVector(string psName, int piSize)
        {
            return new NodeVector(this, psName, piSize);
        }

        public NodeVector CreateNodeVector(string psName, int piSize, NodeFlowType peNodeFlowType)
        {
            return new NodeVector(this, psName, piSize, peNodeFlowType);
        }

        public virtual string GenerateVerilog()
        {
            return "";
        }


        public double CombinationalDelay
        {
            get { return dCombinationalDelay; }
            set { dCombinationalDelay = value; }
        }

        //  this property returns 'unstable' if any of the components input nets
        //  claim to be unstable.
        public SimulationState SimulationStateInput
        {
            get
            {
                foreach (NodeVector oNodeVector in oSinkNodeVectors.Values)
                {
                    foreach (Node o in oNodeVector.Nodes)
                    {
                        if (o.Net.SimulationStateOutput == SimulationState.Unstable)
                        {
                            SimulationTraceLog("This component's input node is unstable", o);
                            return SimulationState.Unstable;
                        }
                    }
                }
                return SimulationState.Stable;
            }
        }

        public SimulationState SimulationStateOutput
        {
            get { return eSimulationStateOutput; }
        }

        public RapidHardware RapidHardware
        {
            get
            {
                return oRapidHardware;
            }
        }

        public Hashtable NodeVectors
        {
            get { return oNodeVectors; }
        }

        public Hashtable SinkNodeVectors
        {
            get { return oSinkNodeVectors; }
        }

        public Hashtable SourceNodeVectors
        {
            get { return oSourceNodeVectors; }
        }

        public Hashtable PassthroughNodeVectors
        {
            get { return oPassThroughNodeVectors; }
        }

        public ComponentVerilog ComponentVerilog
        {
            get { return oComponentVerilog; }
        }

        //  Hirarcy Level indicates where in the tree structure of the hirarchy
        //  this component is.   Each component has a hirarcy level one higher
        //  than its parent component
        public int HirarchyLevel
        {
            get
            {
                return iHirarchyLevel;
            }
        }

        public virtual bool RegisteredComponent
        {
            get { return bRegisteredComponent; }
            set { bRegisteredComponent = value; }
        }

        public Hashtable Components
        {
            get { return oComponents; }
        }

        public string Name
        {
            get { return sName; }
        }

        public string HirarchicalName
        {
            get
            {
                if (oParentComponent == null)
                    return Name;
                else
                    return oParentComponent.HirarchicalName + "." + Name;
            }
        }

        //  this method is overidden by derrived class to create the required components
        //  and links inside a primitive component
        public virtual void GenerateStructure()
        {

        }

        //  organizes the component structure so it's suitable for simulation
        //  and verilog generation

        public void BaseGenerateStructure()
        {
            GenerateStructure();
            // Locked before visiting children so a child's GenerateStructure cannot add components
            // to this parent's list while it is being enumerated.
            bLockComponentList = true;
            foreach (Component o in oComponents.Values)
            {
                o.BaseGenerateStructure();
            }
        }


        public void SimulationDestabilizeComponent()
        {
            // Destabilizing an already unstable component only cancels the pending stabilize
            // event; its output nets were already destabilized the first time.
            if (eSimulationStateOutput == SimulationState.Unstable)
            {
                SimulationTraceLog("SimulationDestabilizeComponent already unstable", null);
                if (oEventNodeStabilize != null)
                    oRapidHardware.Simulation.Clock.UnlinkNode(oEventNodeStabilize);
                oEventNodeStabilize = null;
            }
            else
            {
                SimulationTraceLog("SimulationDestabilizeComponent NOT already unstable", null);
                eSimulationStateOutput = SimulationState.Unstable;
                int iCount;
                foreach (NodeVector oNodeVector in oSourceNodeVectors.Values)
                {
                    iCount = 1;
                    foreach (Node oNode in oNodeVector.Nodes)
                    {
                        SimulationTraceLog("Destabilize Node Net, loop " + iCount.ToString() + " of " + oNodeVectors.Count.ToString(), oNode);
                        oNode.Net.SimulationDestabilizeNet();
                    }
                }
            }
        }

        public void SimulationStabilizeComponent()
        {
            SimulationTraceLog("SimulationStabilizeComponent", null);
            if (eSimulationStateOutput == SimulationState.Stable)
                return;
            // Registered components skip the input check because their output depends on the clock
            // edge, not on inputs settling, which also breaks feedback loops.
            if (!RegisteredComponent)
            {
                if (SimulationStateInput == SimulationState.Stable)
                {

                }
                else
                {
                    // A non-registered component waits for all inputs to settle; it is stabilized
                    // again when an input net becomes stable, so returning here loses nothing.
                    return;  // oops, our input is still unstable - Will be called again!
                }
            }

            if (dCombinationalDelay == 0.0)
            {
                SimulationTraceLog("Stabilization With No Combinational Delay", null);
                SimulationStabilizeComponentOutputEvent(0.0);
            }
            else
            {
                SimulationTraceLog("Schedule Stabilization AFTER Combinational Delay", null);
                // Rescheduling replaces any pending stabilize event, so only the latest input
                // change produces an output after the delay.
                if (oEventNodeStabilize != null)
                    oRapidHardware.Simulation.Clock.UnlinkNode(oEventNodeStabilize);
                oEventNodeStabilize = oRapidHardware.Simulation.Clock.ScheduleClockEvent(dCombinationalDelay, SimulationStabilizeComponentOutputEvent);
            }
        }

        //  overridden by derrived classes to determine the value of the componment's output
        //  values of the output net in response to the values of the input nets.
        public virtual void CalculateOutput()
        {

        }

        //  this method called when the clock hits the eventnode time for stabilizing the component
        private void BaseCalculateOutput()
        {
            NodeVector oNodeVector;

            foreach (Object o in oSourceNodeVectors.Values)
            {
                oNodeVector = (NodeVector)o;
                SimulationTraceLog("Start CalcluateOutput {" + oNodeVector.Name + " = '" + oNodeVector.NodeVectorAsString + "'}", null);
            }

            if (bTrace)
            {
                if (TraceList.Contains("output"))
                {
                    Console.Write("Break for {output} - " + HirarchicalName + "\n");
                    RapidHardware.SystemInterface.ListAll();
                    System.Diagnostics.Debugger.Break();
                }
            }

            CalculateOutput();

            foreach (Object o in oSourceNodeVectors.Values)
            {
                oNodeVector = (NodeVector)o;
                SimulationTraceLog("Finished CalcluateOutput {" + oNodeVector.Name + " = '" + oNodeVector.NodeVectorAsString + "'}", null);
            }
        }

        public void SimulationStabilizeComponentOutputEvent(double pdTimeNow)
        {
            SimulationTraceLog("SimulationSabilizeComponentOutputEvent at time " + pdTimeNow.ToString() + "/" + oRapidHardware.Simulation.Clock.TimeNow.ToString(), null);
            // A zero time is only valid when no stabilize event is pending, i.e. the immediate
            // call path; any scheduled event must arrive with a non-zero time.
            System.Diagnostics.Debug.Assert((oEventNodeStabilize == null & pdTimeNow == 0) | (pdTimeNow != 0), "Phantom EventNodeStabilize event scheduled in component!");
            System.Diagnostics.Debug.Assert(eSimulationStateOutput != SimulationState.Stable, "Net stabilization event called when compoent is already stable!");
            BaseCalculateOutput();
            SimulationTraceLog("Output state marked stable", null);
            eSimulationStateOutput = SimulationState.Stable;
            Int32 iCount;
            foreach (NodeVector oNodeVector in oSourceNodeVectors.Values)
            {
                iCount = 1;
                foreach (Node oNode in oNodeVector.Nodes)
                {
                    SimulationTraceLog("Stabilize Node's Net, loop " + iCount.ToString() + " of " + oNodeVectors.Count.ToString(), oNode);
                    oNode.Net.SimulationStabilizeNet();
                    iCount++;
                }
            }
        }

        //  these two methods are for testing the component build each test compnent
        //  with an enum timeline that steps through various input sequences
        //  and checks the resulting output values.

        protected virtual Component TestBuildStructure(Component poTopComponent, string psTestName)
        {
            return null;
        }

        protected virtual string TestComponent(Clock poClock, Component poTestComponent, string psTestName)
        {
            return "";
        }

        public string BaseTestComponent(RapidHardware poRapidHardware, string psTestName)
        {
            poRapidHardware.Simulation.Clock.Reset();
            string sTestResult;
            //  build the component as multi level structure
            Component poTestComponent = TestBuildStructure(poRapidHardware.Structure.TopLevelComponent, psTestName);

            if (poTestComponent == null)
                return "";

            Utility.SinkExtraBits(poRapidHardware.Structure.TopLevelComponent, poRapidHardware.Structure.TopLevelComponent.IOTest);

            //  unrole the component into a flat transparent heirarchy
            poRapidHardware.Structure.TopLevelComponent.BaseGenerateStructure();

            //  check to see if everything is wellformed
            if (!poRapidHardware.Structure.TopLevelComponent.SortStructure())
            {
                RapidHardware.Transcript.AddTranscript("Unable to sort structure");
                return "Unable to sort structure";
            }

            if (!poRapidHardware.Structure.TopLevelComponent.ValidateWellFormedComponent(!poRapidHardware.Settings.DisableCheckWellFormed))
            {
                RapidHardware.Transcript.AddTranscript("Unable to validate form");
                return "Unable to validate form";
            }

            //  initialize the simulation structure so we may run tests
            poRapidHardware.Structure.TopLevelComponent.InitializeSimulation();

            //  force the component to stabilize it's output based on any possible unstable inputs.
            poRapidHardware.Structure.TopLevelComponent.SimulationStabilizeComponent();

            //  start the explicit testing
            sTestResult = TestComponent(poRapidHardware.Simulation.Clock, poTestComponent, psTestName);
            return sTestResult;
        }

        //  simulation logging routine.
        private void SimulationTraceLog(string psLogEntry, Node poNode)
        {
            string sDesc;
            sDesc = "Component: {" + HirarchicalName + "}";
            if (poNode != null)
                sDesc = sDesc + " {Node: " + poNode.Name + " = '" + poNode.NodeState + "'}";
            sDesc = sDesc + " " + psLogEntry;
            oRapidHardware.InternalLog.Log(LogType.SimulationTrace, sDesc);
        }

        public virtual bool TransformStructureToVerilog()
        {
            ComponentVerilog.VerilogTraceLog("No override of TransforStructureToVerilog in derrived component");
            ComponentVerilog.WriteVerilogText("// Component Did Not Write Any Custom Verilog");
            return true;
        }

        internal Component ParentComponent
        {
            get { return oParentComponent; }
        }

        //  transformes the components named structure into a verilog equivlant 
        //  this method visits all childer components first, so
        //  we build the verilog title backwards, then call the
        //  override TransformStructureToVerilog to complete the component
        public bool BaseTransformStructureToVerilog()
        {
            //  we spin through all the children so we do the deepest level
            //  first.... this way the component's effectivle flattens the heriarchy
            //  in dependent order so we can translate it to verilog properly
            foreach (Component o in oComponents.Values)
            {
                if (!o.BaseTransformStructureToVerilog())
                    return false;
            }
            oComponentVerilog.VerilogTraceLog("Starting VerilogTransform");
            return oComponentVerilog.TransformStructureToVerilog();
        }

        public bool IsTestComponentSameOrChild(Component poTestComponent)
        {
            int iLevel = poTestComponent.HirarchyLevel;
            Component oScanComponent = poTestComponent;
            // Walks up from the test component to this component's level; a component deeper than
            // this one can only match if this one is its ancestor.
            while (iLevel > iHirarchyLevel)
            {
                iLevel--;
                oScanComponent = oScanComponent.ParentComponent;
            }
            return (oScanComponent == this);
        }

        public ComponentRelationship GetComponentRelationship(Component poComponent)
        {
            if (poComponent == this)
                return ComponentRelationship.ThisComponent;

            // Same level is reported as Cousin without comparing parents, so siblings and
            // unrelated components look alike.
            if (poComponent.HirarchyLevel == HirarchyLevel)
            {
                return ComponentRelationship.CousinComponent;
            }

            ComponentRelationship eComponentRelationship;
            if (poComponent.HirarchyLevel > HirarchyLevel)
            {
                //  we are a parent
                eComponentRelationship = GetComponentRelationship(poComponent.ParentComponent);
                if (eComponentRelationship == ComponentRelationship.ThisComponent)
                    return ComponentRelationship.ChildComponent;

                return ComponentRelationship.CousinComponent;
            }
            else
            {
                //  we are a child
                eComponentRelationship = poComponent.GetComponentRelationship(ParentComponent);
                if (eComponentRelationship == ComponentRelationship.ThisComponent)
                    return ComponentRelationship.ParentComponent;
                return ComponentRelationship.CousinComponent;
            }
        }


        //  take the flat structure that result from BaseGenerateStructure and
        //  order the source and sink vectors and collect them on a component based
        //  hash table so it's easier to access them in simulation phases
        internal bool SortStructure()
        {
            foreach (NodeVector oNodeVector in oNodeVectors.Values)
            {
                Node oNode;
                if (oNodeVector.NodeFlowType == NodeFlowType.Source)
                {
                    oSourceNodeVectors.Add(oNodeVector.Name, oNodeVector);
                }
                else
                {
                    if (oNodeVector.NodeFlowType == NodeFlowType.Sink)
                    {
                        oSinkNodeVectors.Add(oNodeVector.Name, oNodeVector);

                        //  now look for floating sinks
                        foreach (Object o in oNodeVector.Nodes)
                        {
                            oNode = (Node)o;
                            if (oNode.Net.SourceNodes.Count == 0)
                            {
                                //  oops, this is evil!
                                //  each net has at least two component levels in it
                                if (oNode.ParentNodeVector.ParentComponent.HirarchyLevel > 2)
                                {
                                    //  but there are cases such as input/output component
                                    //  where we don't have a source traceback, so let's
                                    //  check if there is anybody who has a source traceback
                                    bool bError;
                                    bError = true;
                                    // A deep floating sink is still accepted when its net passes
                                    // through a level 1 or 2 node, as with input/output
                                    // components.
                                    foreach (Node oCheckNode in oNode.Net.PassthroughNodes)
                                    {
                                        if (oCheckNode.ParentNodeVector.ParentComponent.HirarchyLevel <= 2)
                                        {
                                            bError = false;
                                        }
                                        else
                                        {
                                        }
                                    }

                                    if (bError)
                                    {
                                        System.Diagnostics.Debug.Fail("Sink Node " + oNode.HirarchicalName + " is floating, with no source.");
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        //  hey, it's a passthrough nodevector

                        oPassThroughNodeVectors.Add(oNodeVector.Name, oNodeVector);

                        //  now look for floating sinks
                        foreach (Object o in oNodeVector.Nodes)
                        {
                            oNode = (Node)o;
                            // A pass-through node is floating only when its net has neither a
                            // source nor a sink.
                            if (oNode.Net.SinkNodes.Count == 0 && oNode.Net.SourceNodes.Count == 0)
                            {
                                oNode.Net.DebugDisplayNet();
                                System.Diagnostics.Debug.Fail("Sink Node " + oNode.HirarchicalName + " is floating, with no source or sink.");
                                return false;
                            }
                        }
                    }
                }
            }
            foreach (Component oChildComponent in oComponents.Values)
            {
                if (!oChildComponent.SortStructure())
                    return false;
            }

            return true;
        }

        //  this method traverses the named structure and checks for
        //  several well formed problems
        //  1 - multiple sources on a net.    (wired or)
        //  2 - floating sinks                (missing source)
        //  Returns true if there are no error, 
        //  because the method is recursive the parent method has to start a self
        public bool ValidateWellFormedComponent(bool pbCheckWellFormed)
        {
            string sTransaction;

            //  do for all child components
            foreach (Component oChildComponent in oComponents.Values)
            {
                // Child results are ignored here; only the multiple-source check runs per child,
                // and the well-formed walk starts from this component alone.
                oChildComponent.ValidateWellFormedComponent(pbCheckWellFormed);
            }

            //  now do for all components
            foreach (NodeVector oNodeVector in oNodeVectors.Values)
            {
                foreach (Node oNode in oNodeVector.Nodes)
                {
                    if (oNode.Net.SourceNodes.Count > 1)
                    {
                        sTransaction = "";

                        foreach (Node oSourceNode in oNode.Net.SourceNodes)
                        {
                            sTransaction += "\n  Source: " + oSourceNode.HirarchicalName;
                        }

                        System.Diagnostics.Debug.Fail(oNode.Net.NetName + " has more than one source!" + sTransaction + "\n");
                    }
                }
            }
            if (pbCheckWellFormed)
                return RecurseCheckWellFormedComponent("Start:" + HirarchicalName);
            else
                return true;
        }

        protected bool RecurseCheckWellFormedComponent(string psCameFrom)
        {
            // Reaching a component already on the current walk means a loop of non-registered
            // components, i.e. a combinational feedback loop.
            if (IsComponentCheckingForWellFormed)
            {
                Console.WriteLine("***************** NOT  WELLFORMED REPORT ************");
                Console.Write(psCameFrom);
                Console.WriteLine("\n" + HirarchicalName);
                Console.WriteLine("*****************************");
                System.Diagnostics.Debug.Fail(HirarchicalName + " is not in a wellformed configuration.\nSee Output Window for details.");
                return false;
            }

            // Components already proven well formed are skipped so shared downstream paths are
            // walked only once.
            if (IsComponentWellFormed)
                return true;

            IsComponentCheckingForWellFormed = true;

            foreach (NodeVector oNodeVector in oSourceNodeVectors.Values)
            {
                foreach (Node oNode in oNodeVector.Nodes)
                {
                    foreach (Node oSinkNode in oNode.Net.SinkNodes)
                    {
                        Component oSinkComponent = oSinkNode.ParentNodeVector.ParentComponent;
                        // Registered sinks end the walk, since a register breaks any combinational
                        // loop through it.
                        if (!oSinkComponent.RegisteredComponent)
                            if (!oSinkComponent.RecurseCheckWellFormedComponent(psCameFrom + "\n   ->Source:" + oNodeVector.HirarchicalName + "\n         ->Sink:" + oSinkNode.HirarchicalName + "\n              ->Comp:" + oSinkComponent.HirarchicalName))
                                return false;
                    }
                }
            }
            IsComponentCheckingForWellFormed = false;
            return true;
        }

        public string ComponentTypeId
        {
            get { return sComponentTypeId; }
            set { sComponentTypeId = value; }
        }

        //  prepare the component structure for verilog generation
        public void PrepareVerilogStructure()
        {
            // Children are prepared and spliced first, so their Input and Output lists exist
            // before this component sorts its own vectors.
            foreach (Component oComponent in oComponents.Values)
            {
                oComponent.PrepareVerilogStructure();
                SpliceConnectingVectors(oComponent);
            }

            ComponentVerilog.VerilogTraceLog("************* Start Preperation of Verilog Structure ***************");
            InputNodeVectors = new ArrayList();
            OutputNodeVectors = new ArrayList();
            ConnectionOnlyNodeVectors = new ArrayList();
            RedundantNodeVectors = new ArrayList();

            NodeVector oNodeVector;
            foreach (Object o in oSourceNodeVectors.Values)
            {
                oNodeVector = (NodeVector)o;
                StructureNodeVector(oNodeVector);
            }

            foreach (Object o in oSinkNodeVectors.Values)
            {
                oNodeVector = (NodeVector)o;
                StructureNodeVector(oNodeVector);
            }

            foreach (Object o in oPassThroughNodeVectors.Values)
            {
                oNodeVector = (NodeVector)o;
                StructureNodeVector(oNodeVector);
            }
            ComponentVerilog.VerilogTraceLog("************* End Preperation of Verilog Structure ***************");
        }

        //  this method changes the name of child's in- and out- nodevectors ot something unique
        //  and then links them to the inside of the child component.   Then they are 
        //  "connected" to their corresponding nodes in the childcomponent or
        //  any parent components - this is a preperation structure for verilog generation.

        private void SpliceConnectingVectors(Component poComponent)
        {
            ComponentVerilog.VerilogTraceLog("----- Start Splice In of Any Needed Routing Nodes --------");
            string sUniqueName;
            NodeVector oNewNodeVector;
            ArrayList aoNodes;
            NodeVector oExtraNodeVector;

            Node oExtraNode;
            foreach (Object o in poComponent.InputNodeVectors)
            {
                oExtraNodeVector = (NodeVector)o;
                foreach (Object oNode in oExtraNodeVector.Nodes)
                {
                    oExtraNode = (Node)oNode;
                    aoNodes = oExtraNode.Net.SelectNodes(this);
                    if (aoNodes.Count == 0)
                    {
                        //  hey, no match, this needs to be spliced in before we do anything else
                        ComponentVerilog.VerilogTraceLog("Child input node has no counterpart in parent", oExtraNode);

                        //  'spawn' a new pass-through nodevector and put it inside the target component
                        sUniqueName = GetUniqueNodeVectorName(poComponent.Name + "_" + oExtraNodeVector.Name);
                        oNewNodeVector = CreateNodeVector(sUniqueName, oExtraNodeVector.Size);
                        // The new vector shares the child's node list rather than copying it, so
                        // the parent's pass-through vector and the child's vector refer to the
                        // same nodes and nets.
                        oNewNodeVector.Nodes = oExtraNodeVector.Nodes;        // don't ask
                        oPassThroughNodeVectors.Add(oNewNodeVector.Name, oNewNodeVector);
                        ComponentVerilog.VerilogTraceLog("created new vector to link with node", oNewNodeVector, oExtraNode);
                        // One unmatched node is enough to splice the whole vector in, so the scan
                        // of that vector stops at the first hit.
                        break;
                    }
                }
            }
            foreach (Object o in poComponent.OutputNodeVectors)
            {
                oExtraNodeVector = (NodeVector)o;
                foreach (Object oNode in oExtraNodeVector.Nodes)
                {
                    oExtraNode = (Node)oNode;
                    aoNodes = oExtraNode.Net.SelectNodes(this);
                    if (aoNodes.Count == 0)
                    {
                        //  hey, no match, this needs to be spliced in before we do anything else
                        ComponentVerilog.VerilogTraceLog("Child output node has no counterpart in parent", oExtraNode);

                        //  'spawn' a new pass-through nodevector and put it inside the target component
                        sUniqueName = GetUniqueNodeVectorName(poComponent.Name + "_" + oExtraNodeVector.Name);
                        oNewNodeVector = CreateNodeVector(sUniqueName, oExtraNodeVector.Size);
                        oPassThroughNodeVectors.Add(oNewNodeVector.Name, oNewNodeVector);
                        oNewNodeVector.Nodes = oExtraNodeVector.Nodes;        // don't ask
                        ComponentVerilog.VerilogTraceLog("Created new vector to link with node.", oNewNodeVector, oExtraNode);
                        break;
                    }
                }
            }
            ComponentVerilog.VerilogTraceLog("----- End Splice In of Any Needed Routing Nodes --------");
        }

        //  catagorize the structure of a nodevector so it can be output properly in
        //  a verilog module
        private void StructureNodeVector(NodeVector poNodeVector)
        {
            switch (poNodeVector.OrganizeNodeStructure())
            {

                case NetStructure.Connection:
                    ComponentVerilog.VerilogTraceLog("NodeVector classified as Connection", poNodeVector);
                    ConnectionOnlyNodeVectors.Add(poNodeVector);
                    break;
                case NetStructure.Input:
                    ComponentVerilog.VerilogTraceLog("NodeVector classified as Input", poNodeVector);
                    InputNodeVectors.Add(poNodeVector);
                    break;
                case NetStructure.Output:
                    ComponentVerilog.VerilogTraceLog("NodeVector classified as Output", poNodeVector);
                    OutputNodeVectors.Add(poNodeVector);
                    break;
                case NetStructure.Redundant:
                    ComponentVerilog.VerilogTraceLog("NodeVector classified as Redundant", poNodeVector);
                    RedundantNodeVectors.Add(poNodeVector);
                    break;

                case NetStructure.Mixed:
                    ComponentVerilog.VerilogTraceLog("NodeVector classified as Mixed... Splitting", poNodeVector);
                    SplitMixedNodeVector(poNodeVector);
                    break;
            }
        }

        //  this method figures out which of a CUSTOM nodevector splits into two or more nodevectors
        //  based on what fits into the categories used for verilog structure processing in the 
        //  ComponentVerilog.VerilogTransform method - we ging 'spawn' nodevectors as we need them
        //  NOTE:  deep copy required if you need to reference a net!!!!
        private void SplitMixedNodeVector(NodeVector poNodeVector)
        {
            Node oIndexedSplitNode, oIndexedNode;
            int iConnectionCount = 0, iInputCount = 0, iOutputCount = 0;
            string sUniqueName;
            NodeVector oConnectionNodeVector = null, oInputNodeVector = null, oOutputNodeVector = null;

            foreach (Object o in poNodeVector.Nodes)
            {
                oIndexedNode = (Node)o;
                switch (oIndexedNode.NodeStructure)
                {
                    case NetStructure.Connection:
                        iConnectionCount++;
                        break;
                    case NetStructure.Input:
                        iInputCount++;
                        break;
                    case NetStructure.Output:
                        iOutputCount++;
                        break;
                }
            }

            if (iConnectionCount > 0)
            {
                sUniqueName = GetUniqueNodeVectorName(poNodeVector.Name + "_c");
                oConnectionNodeVector = CreateNodeVector(sUniqueName, iConnectionCount);
                ConnectionOnlyNodeVectors.Add(oConnectionNodeVector);
                oConnectionNodeVector.NodeStructure = NetStructure.Connection;
                ComponentVerilog.VerilogTraceLog("Created A Split Connection NodeVector", oConnectionNodeVector);
            }

            if (iInputCount > 0)
            {
                sUniqueName = GetUniqueNodeVectorName(poNodeVector.Name + "_i");
                oInputNodeVector = CreateNodeVector(sUniqueName, iInputCount);
                InputNodeVectors.Add(oInputNodeVector);
                oInputNodeVector.NodeStructure = NetStructure.Input;
                ComponentVerilog.VerilogTraceLog("Created A Split Input NodeVector", oInputNodeVector);
            }

            if (iOutputCount > 0)
            {
                sUniqueName = GetUniqueNodeVectorName(poNodeVector.Name + "_o");
                oOutputNodeVector = CreateNodeVector(sUniqueName, iOutputCount);
                oOutputNodeVector.NodeStructure = NetStructure.Output;
                OutputNodeVectors.Add(oOutputNodeVector);
                ComponentVerilog.VerilogTraceLog("Created A Split Output NodeVector", oOutputNodeVector);
            }
            iConnectionCount = 0;
            iInputCount = 0;
            iOutputCount = 0;

            ComponentVerilog.VerilogTraceLog("Making NodeVector Redundant", poNodeVector);
            foreach (Object o in poNodeVector.Nodes)
            {
                oIndexedNode = (Node)o;
                switch (oIndexedNode.NodeStructure)
                {
                    case NetStructure.Connection:
                        ComponentVerilog.VerilogTraceLog("Connecting this node to new Split Connection NodeVector", oIndexedNode);
                        // The split vectors were sized by the first counting pass, so this second
                        // pass must classify nodes identically or these indexes run past the split
                        // vector.
                        oIndexedSplitNode = (Node)oConnectionNodeVector.Nodes[iConnectionCount];
                        oIndexedSplitNode.NodeStructure = NetStructure.Connection;
                        oIndexedNode.Net.Connect(oIndexedSplitNode.Net);
                        iConnectionCount++;
                        break;
                    case NetStructure.Input:
                        ComponentVerilog.VerilogTraceLog("Connecting this node to new Split Input NodeVector", oIndexedNode);
                        oIndexedSplitNode = (Node)oInputNodeVector.Nodes[iInputCount];
                        oIndexedSplitNode.NodeStructure = NetStructure.Input;
                        oIndexedNode.Net.Connect(oIndexedSplitNode.Net);
                        iInputCount++;
                        break;
                    case NetStructure.Output:
                        ComponentVerilog.VerilogTraceLog("Connecting this node to new Split Output NodeVector", oIndexedNode);
                        oIndexedSplitNode = (Node)oOutputNodeVector.Nodes[iOutputCount];
                        oIndexedSplitNode.NodeStructure = NetStructure.Output;
                        oIndexedNode.Net.Connect(oIndexedSplitNode.Net);
                        iOutputCount++;
                        break;
                }
                // Every node of a mixed vector ends up Redundant, and its net stays joined to the
                // matching node of the split vector that now carries it.
                oIndexedNode.NodeStructure = NetStructure.Redundant;
            }
            poNodeVector.NodeStructure = NetStructure.Redundant;
            RedundantNodeVectors.Add(poNodeVector);
        }

        private string GetUniqueNodeVectorName(string psName)
        {
            string sName = psName;
            int iIndex = 0;
            // Appends 0, 1, 2 ... to the base name, so "a_c" becomes "a_c0", then "a_c1" if
            // needed.
            while (oNodeVectors.ContainsKey(sName))
            {
                sName = psName + iIndex.ToString();
                iIndex++;
            }
            return sName;
        }

        public Component GetComponent(string psPath)
        {
            // An empty path names this component itself, which GetNodeVector relies on when a name
            // has no component part.
            if (psPath == "")
                return this;          // this isn't an error, it's the path blank or "" 
            //  meaning this component is the one specified

            Component oComponent = this;
            string[] asPathSegments = psPath.Split('.');
            foreach (string sSegment in asPathSegments)
            {
                oComponent = oComponent.GetChildComponent(sSegment);
                if (oComponent == null)
                    return null;
            }
            return oComponent;
        }

        protected Component GetChildComponent(string psName)
        {
            if (oComponents.Contains(psName))
                return (Component)oComponents[psName];
            return null;
        }


        public NodeVector GetNodeVector(string psName)
        {
            Component oComponent;
            string sComponentName = Utility.StringTakeLeftFromEnd(psName, '.');
            string sNodeVectorName = Utility.StringTakeRightFromEnd(psName, '.');
            // GetComponent returns null for a bad path, and that null is dereferenced on the next
            // line.
            oComponent = GetComponent(sComponentName);
            return oComponent.GetChildNodeVector(sNodeVectorName);
        }

        protected NodeVector GetChildNodeVector(string psName)
        {
            if (oNodeVectors.Contains(psName))
                return (NodeVector)oNodeVectors[psName];
            return null;
        }


        public void SetTrace(string psLabel)
        {
            if (!bTrace)
            {
                bTrace = true;
                TraceList = new ArrayList();
            }
            if (TraceList.Contains(psLabel))
                return;                 // no dupes
            TraceList.Add(psLabel);
        }

        //  this method initializes the variables at the component level
        //  it starts the destabilize chain
        public virtual bool InitializeSimulation()
        {
            SimulationDestabilizeComponent();
            return true;
        }

        //  this method traverses the component hirarchy and initializes
        //  the components in there so they are ready for simulation
        public bool BaseInitializeSimulation()
        {
            //  initialize all children
            foreach (Component o in Components.Values)
            {
                if (!o.BaseInitializeSimulation())
                    return false;
            }
            //  initialize this component
            return InitializeSimulation();
        }

        //  generates a unique component name in the form psPrefix_v0
        //  this is necessary because components names are stored on
        //  a hashtable for container components
        public string NewComponentName(string psPrefix)
        {
            //  a max likihood of a million generated components is imposed
            //  I can easily imagine you generating 10,000 components in a 
            //  complex component, but not a million
            Int32 iLoopIndex = 0;
            string sName;
            do
            {
                sName = psPrefix + "_v" + iLoopIndex.ToString();
                if (!Components.ContainsKey(sName))
                    return sName;
                iLoopIndex++;
            }
            while (iLoopIndex < 1000000);
            // "failed" is returned as an ordinary name after a million attempts, so callers cannot
            // tell it from a real result.
            return "failed";
        }

        //  generates a unique nodevector name inthe form psPrefix_v0
        //  this is necessary because nodevectors names are stored
        //  on a hashtable for the containing component
        public string NewNodeVectorName(string psPrefix)
        {
            //  a max likihood of a million generated nodevectors is imposed
            //  I can easily imagine you generating 10,000 nodevectors in a 
            //  complex component, but not a million
            Int32 iLoopIndex = 0;
            string sName;

            //  see if we can use the name directly
            if (!NodeVectors.ContainsKey(psPrefix))
                return psPrefix;

            //  if the prefix is duplicated, add the _vx extender
            do
            {
                sName = psPrefix + "_v" + iLoopIndex.ToString();
                if (!NodeVectors.ContainsKey(sName))
                    return sName;
                iLoopIndex++;
            }
            while (iLoopIndex < 1000000);
            return "failed";
        }

        public void DebugDump(Int32 piIndent)
        {
            Utility.Print("\n");
            Utility.Print("--- " + Name + " ---", piIndent);
            foreach (NodeVector oNodeVector in NodeVectors.Values)
            {
                Utility.Print("  * " + oNodeVector.Name.PadRight(30) + " = " + oNodeVector.NodeVectorAsString, piIndent);
            }

            foreach (Component oComponent in Components.Values)
            {
                oComponent.DebugDump(piIndent + 2);
            }
        }

        public override string ToString()
        {
            return base.ToString() + " [" + sName + "]";
        }

    }
}

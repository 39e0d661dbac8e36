///<summary>
/// A Net object is where connections between interconnected structural elements
/// such as Node objects, NodeVector objects and Component objects is realized. An
/// instance of a Net object is formed from a Node, and further Nodes or Nets are
/// joined with the Connect methods. The Net's SourceNodes list is populated with
/// Node objects whose NodeFlowType is Source, the SinkNodes list is populated with those Nodes that
/// have NodeFlowType Sink and the PassthroughNodes list is populated with those
/// Nodes that have NodeFlowType Passthrough.
/// </summary>
using System;
using System.Collections;
using System.Diagnostics;

namespace RapidHDL
{
    /// <summary>
    /// Joins nodes into one signal. The net's value is resolved from its source nodes.
    /// Stable/unstable changes are passed on to the components owning its sink nodes.
    /// </summary>
    public class Net
    {
        private ArrayList oSourceNodes; // List object containing direct source Node objects.
        private ArrayList oSinkNodes; // List object containing direct sink Node objects.
        private ArrayList oPassThroughNodes; // List object containing indirect source and sink Node objects.
        private ArrayList oTraceList;
        private bool bTrace;

        private SimulationState eSimulationStateOutput;

        private NodeState eNetState;
        private double dPropagationDelay;

        private EventNode oEventNodeStabilize;
        private RapidHardware oRapidHardware;

        #region Construction/Destruction
        public Net(Node poNode)
        {
            oEventNodeStabilize = null;
            dPropagationDelay = 0;

            eNetState = NodeState.Undefined;

            oSourceNodes = new ArrayList();
            oSinkNodes = new ArrayList();
            oPassThroughNodes = new ArrayList();

            eSimulationStateOutput = SimulationState.Stable;

            // The first node must already belong to a node vector with a parent component. Its
            // hardware object is used later for clock scheduling and logging.
            oRapidHardware = poNode.ParentNodeVector.ParentComponent.RapidHardware;

            // The creating node is connected at once, so a new net is never empty.
            Connect(poNode);
        }


        public void DebugDisplayNet()
        {
            DebugDisplayNet(this);
        }

        public void DebugDisplayNet(Net poNet)
        {
            Console.WriteLine("---------- NET -------------- " + poNet.NetName);
            Console.WriteLine("Source Nodes");
            foreach (Node oNode in poNet.SourceNodes)
            {
                Console.WriteLine(oNode.ParentNodeVector.HirarchicalName + " " + oNode.Position.ToString());
            }

            Console.WriteLine("Sink Nodes");
            foreach (Node oNode in poNet.SinkNodes)
            {
                Console.WriteLine(oNode.ParentNodeVector.HirarchicalName + " " + oNode.Position.ToString());
            }

            Console.WriteLine("Pass Nodes");
            foreach (Node oNode in poNet.PassthroughNodes)
            {
                Console.WriteLine(oNode.ParentNodeVector.HirarchicalName + " " + oNode.Position.ToString());
            }
            Console.WriteLine("---------- END --------------");
        }

        public void Connect(Net poNet)
        {
            // The smaller net is merged into the larger one, so fewer nodes have their Net pointer
            // moved. On equal counts, this net absorbs the other.
            if (this.NodeCount < poNet.NodeCount)
            {
                poNet.Connect(this);
            }
            else
            {
                foreach (Node oNode in poNet.SourceNodes)
                {
                    Connect(oNode);
                }

                foreach (Node oNode in poNet.SinkNodes)
                {
                    Connect(oNode);
                }

                foreach (Node oNode in poNet.PassthroughNodes)
                {
                    Connect(oNode);
                }
            }
        }

        /// <summary>
        /// This method connects the passed Node to a Net depending on what type of Node it is, i.e. source, sink or passthrough,
        /// The connection is done by adding the Node to one of the ArrayLists representing source, sink and passthrough
        /// </summary>
        public void Connect(Node poNode)
        {
            switch (poNode.NodeFlowType)
            {
                case NodeFlowType.Source: { oSourceNodes.Add(poNode); break; }
                case NodeFlowType.Sink: { oSinkNodes.Add(poNode); break; }
                case NodeFlowType.Passthrough: { oPassThroughNodes.Add(poNode); break; }
            }

            //
            // This is a handy pointer that we leverage to know if two nodes are on the same net
            //
            poNode.Net = this;
        }

        public int NodeCount
        {
            get { return (oPassThroughNodes.Count + oSinkNodes.Count + oSourceNodes.Count); }
        }

        /// <summary>
        /// Unstable if any source node's component is unstable. With no sources, the result is
        /// Stable.
        /// </summary>
        public SimulationState SimulationStateInput
        {
            get
            {
                foreach (Node oNode in oSourceNodes)
                {
                    if (oNode.ParentNodeVector.ParentComponent.SimulationStateOutput == SimulationState.Unstable)
                    {
                        return (SimulationState.Unstable);
                    }
                }

                return (SimulationState.Stable);
            }
        }

        #endregion

        #region Algorithms [ Action Operators .e.g Connect, Disconnect ]

        /// <summary>
        /// Tristated drivers are ignored. If all active drivers agree, that value is returned; any
        /// disagreement gives Undefined, and all-Tri gives Tri. Example: {Tri,1,1} gives 1, and
        /// {0,1} gives Undefined.
        /// </summary>
        public NodeState NodeState
        {
            get
            {
                //
                // It's possible that there are no source nodes on this net, in this case we return the
                // the net state that was set by this programmer, the default power-on state is "Undefined"
                //
                if (oSourceNodes.Count == 0) return (eNetState);

                //
                // set up initial comparison value, we're looking for an un-tristated output,
                // i.e. an output driver that's actively driving the net we're selecting the state
                // from.  
                //
                NodeState eNodeState = NodeState.Tri;

                //
                // iterate through the source nodes until we find a source node that is 
                // not tristated
                //
                foreach (Node oNode in oSourceNodes)
                {
                    if (oNode.NodeState != NodeState.Tri)
                    {
                        if (eNodeState == NodeState.Tri)
                        {
                            eNodeState = oNode.NodeState; 
                        }

                        if (eNodeState != oNode.NodeState)
                        {
                            return (NodeState.Undefined);
                        }
                    }
                }

                return (eNodeState);
            }
            set
            {
                // A stored state applies only to an undriven net. With any source present the
                // value is derived, so the assignment is ignored.
                if (oSourceNodes.Count == 0)
                {
                    if (eNetState != value)
                    {
                        eNetState = value;
                    }
                }
            }
        }


        /// <summary>
        /// This method will search for the most valuable node to broadcast 
        /// trace information for: 
        ///  
        /// First a search will be made among the source nodes of the passed component; next a search 
        /// will be made among its sink nodes. Finally a search will be 
        /// made among its passthrough nodes and if none can be found null is returned
        /// </summary>
        public Node SelectCriticalNode(Component poComponent)
        {
            // Search order is source, then sink, then passthrough, taking the first node of this
            // component whose structure is Connection, Input or Output.
            foreach (Node oNode in oSourceNodes) 
            {
                if (oNode.ParentNodeVector.ParentComponent == poComponent)
                    if (oNode.NodeStructure == NetStructure.Connection || oNode.NodeStructure == NetStructure.Input || oNode.NodeStructure == NetStructure.Output)
                        return oNode;
            }

            foreach (Node oNode in oSinkNodes)
            {
                if (oNode.ParentNodeVector.ParentComponent == poComponent)
                    if (oNode.NodeStructure == NetStructure.Connection || oNode.NodeStructure == NetStructure.Input || oNode.NodeStructure == NetStructure.Output)
                        return oNode;
            }

            foreach (Node oNode in oPassThroughNodes)
            {
                if (oNode.ParentNodeVector.ParentComponent == poComponent)
                    if (oNode.NodeStructure == NetStructure.Connection || oNode.NodeStructure == NetStructure.Input || oNode.NodeStructure == NetStructure.Output)
                        return oNode;
            }

            return ( null );
        }



        /// <summary>
        /// Returns a new list, empty when nothing matches and never null, ordered source, sink,
        /// passthrough.
        /// </summary>
        public ArrayList SelectNodes(Component poComponent, NetStructure peNetStructure)
        {
            ArrayList oNodeList = new ArrayList();

            foreach (Node oNode in oSourceNodes) 
            {
                if (oNode.ParentNodeVector.ParentComponent == poComponent && oNode.NodeStructure == peNetStructure)
                    oNodeList.Add(oNode);
            }

            foreach (Node oNode in oSinkNodes)
            {
                if (oNode.ParentNodeVector.ParentComponent == poComponent && oNode.NodeStructure == peNetStructure)
                    oNodeList.Add(oNode);
            }

            foreach (Node oNode in oPassThroughNodes)
            {
                if (oNode.ParentNodeVector.ParentComponent == poComponent && oNode.NodeStructure == peNetStructure)
                    oNodeList.Add(oNode);
            }

            return (oNodeList);
        }

        public ArrayList SelectNodes(Component poComponent)
        {
            ArrayList oNodeList = new ArrayList();

            foreach (Node oNode in oSourceNodes)
            {
                if (oNode.ParentNodeVector.ParentComponent == poComponent)
                    oNodeList.Add(oNode);
            }

            foreach (Node oNode in oSinkNodes)
            {
                if (oNode.ParentNodeVector.ParentComponent == poComponent)
                    oNodeList.Add(oNode);
            }

            foreach (Node oNode in oPassThroughNodes)
            {
                if (oNode.ParentNodeVector.ParentComponent == poComponent)
                    oNodeList.Add(oNode);
            }

            return (oNodeList);
        }
        #endregion
 
 
        #region Properties/Indexors
        public SimulationState SimulationStateOutput
        {
            get { return (eSimulationStateOutput); }
        }

        public ArrayList PassthroughNodes
        {
            get { return (oPassThroughNodes); }
        }

        public ArrayList SourceNodes
        {
            get { return (oSourceNodes); }
        }

        public ArrayList SinkNodes
        {
            get { return (oSinkNodes); }
        }
        #endregion

        #region Simulation Methods
        public void SimulationDestabilizeNet()
        {
            //
            // Despite the fact that the net might contain components that are
            // going to unstabilize the net, one component may in fact have
            // gone unstable due to another node that is not accounted for
            // by the net unstable transition algorithm
            //

            if (eSimulationStateOutput == SimulationState.Unstable)
            {
                // A second destabilize drops any pending delayed stabilization, so the net stays
                // unstable until stabilized again. Sinks were already destabilized the first time
                // and are not revisited.
                SimulationTraceLog("net is already unstable", null);

                if (oEventNodeStabilize != null)
                    oRapidHardware.Simulation.Clock.UnlinkNode(oEventNodeStabilize);

                oEventNodeStabilize = null;
                return;
            }

            // Marked unstable before the sinks are walked, so a call re-entering through a sink
            // component takes the early return.
            eSimulationStateOutput = SimulationState.Unstable;


            int iLoopCount = 1;
            foreach (Node oNode in oSinkNodes)
            {
                Component oComponent = oNode.ParentNodeVector.ParentComponent;

                // Only non-registered sinks are destabilized here. Registered components are
                // skipped, so propagation through this net stops at them.
                if (oComponent.RegisteredComponent == false)
                {
                    SimulationTraceLog("Destabilizing Component {" + oNode.ParentNodeVector.ParentComponent.HirarchicalName + "} " + "from Net via Node, loop " + iLoopCount + " of " + oSinkNodes.Count, oNode);
                    oComponent.SimulationDestabilizeComponent();
                }

                iLoopCount++;
            }
        }

        public void SimulationStabilizeNet()
        {
            // Precondition: the net must currently be unstable.
            Debug.Assert(eSimulationStateOutput != SimulationState.Stable);

            // A "stabilize" trace label lists the system and breaks into an attached debugger.
            if (bTrace)
            {
                if (oTraceList.Contains("stabilize"))
                {
                    System.Console.Write("Break for {stabilize} " + NodeState + " - " + NetName + "\n");
                    oRapidHardware.SystemInterface.ListAll();
                    System.Diagnostics.Debugger.Break();
                }
            }

            //
            // Something may be stabilizing it already
            //
            if (SimulationStateInput != SimulationState.Stable)
            {
                // just ignore it and let the other net-component handle the event
            }
            else if (dPropagationDelay == 0)
            {
                // With no propagation delay, the net stabilizes immediately. When any source is
                // still unstable, nothing is done and the net stays unstable for a later call.
                SimulationStabilizeNetOutputEvent(0);
            }
            //
            // Else we're stabilizing for a delayed time because the net has a statically
            // declared property delay, so schedule an event to wake this net back up after
            // the posted number of epochs has transpired
            //
            else
            {
                // Any earlier pending event is unlinked first, so at most one stabilize event per
                // net is scheduled.
                if (oEventNodeStabilize != null) oRapidHardware.Simulation.Clock.UnlinkNode(oEventNodeStabilize);
                oEventNodeStabilize = oRapidHardware.Simulation.Clock.ScheduleClockEvent(dPropagationDelay, new Clock.ClockEvent(SimulationStabilizeNetOutputEvent));
            }
        }

        /// <summary>
        ///  Look at the structure of a net and the attached components to the net, then you'll understand that the net will
        ///  drive the component.  Their is no such thing as a component-cycle-loop because either the component passed the non-blocking propety
        ///  or the component sits in its own net.  Either way, there will be no infinite net-component iteration.
        /// </summary>
        /// <param name="pdTimeNow"></param>
        public void SimulationStabilizeNetOutputEvent(double pdTimeNow)
        {
            SimulationTraceLog("SimulationSabilizeComponentOutputEvent at time " + pdTimeNow + "/" + oRapidHardware.Simulation.Clock.TimeNow, null);
            // A time of zero is accepted only for the direct call made when no event is pending.
            // Scheduled events arrive with a nonzero time.
            Debug.Assert((oEventNodeStabilize == null && pdTimeNow == 0) || pdTimeNow != 0, "Phantom EventNodeStabilize event scheduled in Net object!");
            Debug.Assert(eSimulationStateOutput != SimulationState.Stable, "Net stabilization event called when net is already stable!");

            //
            // Stabilize the net's state and forward the stabilization information to components
            // connected to the net
            //
            eSimulationStateOutput = SimulationState.Stable;

            // 1-based counter, used only in the trace text ("loop 1 of 3").
            int iLoopCount = 1;
            foreach (Node oNode in oSinkNodes)
            {
                Component oComponent = oNode.ParentNodeVector.ParentComponent;

                // Registered sinks are skipped here as well, matching the destabilize pass.
                if (oComponent.RegisteredComponent == false)
                {
                    SimulationTraceLog("Stabilizing Component {" + oNode.ParentNodeVector.ParentComponent.HirarchicalName + "} " + "from Net via Node, loop " + iLoopCount + " of " + oSinkNodes.Count, oNode);
                    oComponent.SimulationStabilizeComponent();
                }

                iLoopCount++;
            }
        }

        #endregion

        #region Debugging Methods

        private void SimulationTraceLog(string psLogEntry, Node poNode)
        {
            string sEntry = "Net: ";
            sEntry += psLogEntry;

            if (poNode != null)
                sEntry += " {" + "Node: " + poNode.ParentNodeVector.ParentComponent.HirarchicalName.ToString() + "." + poNode.Name + " = '" + poNode.NodeState + "'" + "}";

            // Entries go to the hardware object's internal log as simulation trace.
            oRapidHardware.InternalLog.Log(RapidHDL.LogType.SimulationTrace, sEntry);
        }

        /// <summary>
        /// The trace list is created on the first label. Repeated labels are not added twice.
        /// </summary>
        public void SetTrace(string psLabel)
        {
            if (bTrace == false)
            {
                bTrace = true;
                oTraceList = new ArrayList();
            }

            if (oTraceList.Contains(psLabel)) return;

            oTraceList.Add(psLabel);
        }

        /// <summary>
        /// Get the name of the net
        /// </summary>
        public string NetName
        {
            get
            {
                // Format is "first sink<=first source". A side with no nodes is left blank, so an
                // undriven net with sinks reads "a.b<=".
                string sNetName = "";

                if (oSinkNodes.Count > 0)
                {
                    Node oSink = (Node)oSinkNodes[0];
                    sNetName += oSink.HirarchicalName;
                }

                sNetName += "<=";

                if (oSourceNodes.Count > 0)
                {
                    Node oSource = (Node)oSourceNodes[0];
                    sNetName += oSource.HirarchicalName;
                }

                return (sNetName);
            }
        }
        #endregion

        /// <summary>
        /// First tries the stored state, which takes effect only on an undriven net. If the
        /// resolved state still differs, every source node is driven to the value so resolution
        /// yields it.
        /// </summary>
        public void ForceNodeState(NodeState pNodeState)
        {
            if (this.NodeState == pNodeState)
                return;

            this.NodeState = pNodeState;

            if (this.NodeState == pNodeState)
                return;

            foreach (Node oNode in SourceNodes)
            {
                oNode.NodeState = pNodeState;
            }
        }

        /// <summary>
        /// Reference comparison across all three lists.
        /// </summary>
        public bool ContainsNode(Node poNode)
        {
            foreach (Node oNode in oSourceNodes)
            {
                if (oNode == poNode) return (true);
            }

            foreach (Node oNode in oSinkNodes)
            {
                if (oNode == poNode) return (true);
            }

            foreach (Node oNode in oPassThroughNodes)
            {
                if (oNode == poNode) return (true);
            }

            return (false);
        }
    }
}

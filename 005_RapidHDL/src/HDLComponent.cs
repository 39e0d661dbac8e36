/*
 * Models single signal bits (Node) and a one-hot decoder component built on a truth table. A node
 * belongs to a node vector whose flow type decides where its state lives: a source keeps its own
 * state, while sinks and passthroughs read and write the state of the net they share.
 * OrganizeNetStructure classifies a node as redundant, input, output or connection by comparing
 * the components and hierarchy levels of the other nodes on its net. The decoder fills its truth
 * table with one row per output bit and resolves named outputs through an encode map.
 */
using System.Diagnostics;
using System.Text;

namespace RapidHDL
{
    public class Node
    {
        /// <summary>
        /// Cached classification from OrganizeNetStructure; it starts as Unknown, and once set it
        /// is returned without re-evaluating the net.
        /// </summary>
        private NetStructure eNodeStructure;

        /// <summary>
        /// Stored state, read back only while the parent vector's flow type is Source; other flow
        /// types go through the net instead.
        /// </summary>
        private NodeState eNodeState;

        private int iPosition;

        private NodeVector oParentNodeVector;

        /// <summary>
        /// Net this node shares with the nodes it is joined to; the constructor starts each node
        /// alone in a net of its own.
        /// </summary>
        private Net oNet;

        public Node(NodeVector poParentNodeVector, int piPosition, NodeState peNodeState)
        {
            oParentNodeVector = poParentNodeVector;
            iPosition = piPosition;
            eNodeState = peNodeState;
            oNet = new Net(this);
            eNodeStructure = NetStructure.Unknown;
        }

        public Node(NodeVector poParentNodeVector, int piPosition)
            : this(poParentNodeVector, piPosition, NodeState.Undefined)
        {
        }


        public NodeState NodeState
        {
            get
            {
                // Sources report their own stored state, while sinks and passthroughs report the
                // net's state, so sinks on the same net read the same value.
                switch (NodeFlowType)
                {
                    case NodeFlowType.Source:
                        return eNodeState;

                    default:
                        return Net.NodeState;
                }
            }
            set
            {
                // If the flow type is none of the listed cases, the write matches nothing and is
                // dropped.
                switch (NodeFlowType)
                {
                    case NodeFlowType.Sink:
                    case NodeFlowType.Passthrough:
                        {
                            // Like a simulated write, a stable net is destabilized and stabilized
                            // again so the parts it drives are recalculated.
                            bool bStable = Net.SimulationStateOutput == SimulationState.Stable;
                            if (bStable) Net.SimulationDestabilizeNet();
                            Net.NodeState = value;
                            if (bStable) Net.SimulationStabilizeNet();
                            break;
                        }
                    case NodeFlowType.Source:
                        {
                            // A source only stores the value here; unlike the sink path, no net
                            // destabilize or stabilize is triggered.
                            if (eNodeState != value)
                            {
                                eNodeState = value;
                            }
                            break;
                        }
                }

            }
        }

        public char NodeStateAsChar
        {
            get
            {
                switch (NodeState)
                {
                    case NodeState.High:
                        return '1';
                    case NodeState.Low:
                        return '0';
                    case NodeState.Tri:
                        return 'z';
                    default:
                        return 'x';

                }

            }
            set
            {
                // The state is reset to Undefined first, so an unrecognised character leaves the
                // node Undefined after the debug failure, which does nothing in release builds.
                NodeState = NodeState.Undefined;

                switch (value)
                {
                    case '1':
                        NodeState = NodeState.High;
                        break;
                    case '0':
                        NodeState = NodeState.Low;
                        break;
                    case 'X':
                    case 'x':
                        NodeState = NodeState.Undefined;
                        break;
                    case 'z':
                    case 'Z':
                        NodeState = NodeState.Tri;
                        break;
                    default:
                        Debug.Fail("Invalid node state character");
                        break;
                }
            }
        }

        public NodeFlowType NodeFlowType
        {
            get
            {
                return oParentNodeVector.NodeFlowType;
            }
        }

        public NetStructure NodeStructure
        {
            get
            {
                return eNodeStructure;
            }
            set
            {
                eNodeStructure = value;
            }
        }


        public int Position
        {
            get
            {
                return iPosition;
            }
        }

        public NodeVector ParentNodeVector
        {
            get
            {
                return oParentNodeVector;
            }
        }

        public string Name
        {
            get
            {
                // Position is appended in brackets, e.g. vector Out at position 3 gives Out[3].
                return oParentNodeVector.Name + "[" + iPosition.ToString() + "]";
            }
        }

        public Net Net
        {
            get
            {
                return oNet;
            }
            set
            {
                oNet = value;
            }
        }

        override public string ToString()
        {
            return NodeStateAsChar.ToString();
        }

        public string HirarchicalName
        {
            get
            {
                return oParentNodeVector.HirarchicalName + "[" + iPosition.ToString() + "]";
            }
        }

        public bool NodeConnectsParentComponent
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Classifies this node once and caches the result. First the cached value is checked, then
        /// the vector's forced structure. Any other node of the same component on the net then
        /// makes one of the two Redundant. Otherwise the node becomes Input, is promoted to Output
        /// if its component contains the net's source, and to Connection if every sink and
        /// passthrough is also inside it and no node on the net sits at a lower hierarchy level.
        /// </summary>
        public NetStructure OrganizeNetStructure()
        {
            Node oSourceNode;

            // Only the first source node is considered; an empty source list means the net is
            // undriven.
            if (oNet.SourceNodes.Count == 0)
                oSourceNode = null;
            else
                oSourceNode = (Node)oNet.SourceNodes[0];

            if (eNodeStructure != NetStructure.Unknown)
                return eNodeStructure;

            if (ParentNodeVector.ForcedNodeStructure != NetStructure.Unknown)
            {
                eNodeStructure = ParentNodeVector.ForcedNodeStructure;
                return eNodeStructure;
            }

            // Smallest hierarchy level among this component and the net's passthrough and sink
            // nodes; the source node does not take part.
            int iLowestHL = this.oParentNodeVector.ParentComponent.HirarchyLevel;

            foreach (Node oNode in oNet.PassthroughNodes)
            {
                if (oNode.ParentNodeVector.ParentComponent == oParentNodeVector.ParentComponent)
                {
                    if (oNode != this)
                    {
                        // Another same-component node that is unclassified or already redundant,
                        // and not forced, is marked Redundant, leaving this node to represent the
                        // net. If that node is already classified or forced, this node becomes
                        // Redundant instead. E.g. sinks A and B of one component: organizing A
                        // marks B, and B later returns its cached Redundant.
                        if ((oNode.NodeStructure == NetStructure.Unknown | oNode.NodeStructure == NetStructure.Redundant) && oNode.ParentNodeVector.ForcedNodeStructure == NetStructure.Unknown)
                            oNode.NodeStructure = NetStructure.Redundant;

                        else
                            eNodeStructure = NetStructure.Redundant;
                    }

                }

                if (oNode.ParentNodeVector.ParentComponent.HirarchyLevel < iLowestHL)
                    iLowestHL = oNode.ParentNodeVector.ParentComponent.HirarchyLevel;

            }

            foreach (Node oNode in oNet.SinkNodes)
            {
                if (oNode.ParentNodeVector.ParentComponent == oParentNodeVector.ParentComponent && oNode != this)
                {
                    if (oNode != this)
                    {
                        if ((oNode.NodeStructure == NetStructure.Unknown | oNode.NodeStructure == NetStructure.Redundant) && oNode.ParentNodeVector.ForcedNodeStructure == NetStructure.Unknown)
                            oNode.NodeStructure = NetStructure.Redundant;

                        else
                            eNodeStructure = NetStructure.Redundant;
                    }
                }

                if (oNode.ParentNodeVector.ParentComponent.HirarchyLevel < iLowestHL)
                    iLowestHL = oNode.ParentNodeVector.ParentComponent.HirarchyLevel;

            }

            if (oSourceNode != null)
            {
                if (oSourceNode.ParentNodeVector.ParentComponent == oParentNodeVector.ParentComponent)
                {
                    if (oSourceNode != this)
                    {
                        if ((oSourceNode.NodeStructure == NetStructure.Unknown | oSourceNode.NodeStructure == NetStructure.Redundant) && oSourceNode.ParentNodeVector.ForcedNodeStructure == NetStructure.Unknown)
                            oSourceNode.NodeStructure = NetStructure.Redundant;

                        else
                            eNodeStructure = NetStructure.Redundant;
                    }
                }

            }

            // A redundant node gets no input, output or connection classification.
            if (eNodeStructure == NetStructure.Redundant)
                return eNodeStructure;

            eNodeStructure = NetStructure.Input;

            // An undriven net leaves the node as Input.
            if (oSourceNode == null)
                return eNodeStructure;

            // The driver lies outside this component and its children, so the signal enters from
            // outside and the node stays Input.
            if (!oParentNodeVector.ParentComponent.IsTestComponentSameOrChild(oSourceNode.ParentNodeVector.ParentComponent))
                return eNodeStructure;

            eNodeStructure = NetStructure.Output;

            // Some node on the net belongs to a component at a numerically lower hierarchy level,
            // so the signal leaves this component.
            if (iLowestHL < oParentNodeVector.ParentComponent.HirarchyLevel)
                return eNodeStructure;

            foreach (Node oNode in oNet.SinkNodes)
            {
                if (!oParentNodeVector.ParentComponent.IsTestComponentSameOrChild(oNode.ParentNodeVector.ParentComponent))
                    return eNodeStructure;
            }

            foreach (Node oNode in oNet.PassthroughNodes)
            {
                if (!oParentNodeVector.ParentComponent.IsTestComponentSameOrChild(oNode.ParentNodeVector.ParentComponent))
                    return eNodeStructure;
            }

            // The driver and every reader sit inside this component's subtree, so the net is
            // internal wiring.
            eNodeStructure = NetStructure.Connection;
            return eNodeStructure;

        }


        public string GetLogIdString(LogType peLogType)
        {
            // Trace logs add flow type and cached structure, e.g. {Node: name[0]
            // [NodeFlowType=Sink,NodeStructure=Input]}; other log types leave the brackets empty.
            string sLogEntry = "{Node: " + HirarchicalName + " [";

            if (peLogType == LogType.VerilogTrace)
            {
                sLogEntry += "NodeFlowType=" + oParentNodeVector.NodeFlowType.ToString();
                sLogEntry += ",NodeStructure=" + eNodeStructure.ToString();
            }

            sLogEntry += "]}";
            return sLogEntry;


        }

    }

    /// <summary>
    /// Turns a binary input code into a one-hot output. The output bits carry a forced Output
    /// structure, which OrganizeNetStructure applies whenever no classification is cached yet.
    /// </summary>
    class Decoder : TruthTableComponent
    {
        public NodeVector InputNodes;
        public NodeVector OutputNodes;
        public EncodeMap EncodeMap;

        public Decoder(Component poParentComponent, string psName, int piInputWidth, int piOutputWidth)
            : base(poParentComponent, psName)
        {
            InputNodes = CreateNodeVector("In", piInputWidth, NodeFlowType.Sink);
            OutputNodes = CreateNodeVector("Out", piOutputWidth, NodeFlowType.Source);

            OutputNodes.ForcedNodeStructure = NetStructure.Output;

            // Both vectors exist before the truth table is requested; GenerateTruthTable reads its
            // widths from their node counts.
            GetTruthTable("Decoder", piInputWidth, piOutputWidth);
            this.EncodeMap = new EncodeMap();
        }

        protected override void GenerateTruthTable()
        {
            int iInputWidth = InputNodes.Nodes.Count;
            int iOutputWidth = OutputNodes.Nodes.Count;
            string sIncode;
            string sOutcode;

            // Any input code without its own row decodes to all zeros.
            sOutcode = new string('0', iOutputWidth);
            this.TruthTable.AddTableEntry("default", sOutcode);

            // Row i maps i in binary to a single 1. E.g. 4 outputs and i=1: '000' with 1 inserted
            // at index 1 is '0100', which reversed is '0010'. Only codes below the output width
            // get rows, so 3 inputs with 5 outputs leave codes 5 to 7 on the default.
            for (int i = 0; i < iOutputWidth; i++)
            {
                sIncode = Conversion.IntToBinaryString(i, iInputWidth);
                sOutcode = new string('0', iOutputWidth - 1);
                sOutcode = sOutcode.Insert(i, "1");
                sOutcode = Conversion.ReverseString(sOutcode);
                this.TruthTable.AddTableEntry(sIncode, sOutcode);
            }

        }

        public override bool TransformStructureToVerilog()
        {
            this.WriteVerilogLookupTable();
            return true;
        }

        public Node NodeByName(string psName)
        {
            // The encode map turns the name into a code, and that code is used directly as the
            // output bit position.
            int iPosition = EncodeMap.GetCode(psName);

            return OutputNodes[iPosition];
        }


        /// <summary>
        /// Creates a fresh one-bit vector in the given component, named after the decoded node, and
        /// connects it into that output's net. Callers get a wire of their own that carries one
        /// decoded line.
        /// </summary>
        public NodeVector BitByName(Component poParentComponent, string psName)
        {
            string sName;
            Node oNodeByName = NodeByName(psName);

            sName = poParentComponent.NewNodeVectorName((oNodeByName.Name));

            NodeVector oResult = new NodeVector(poParentComponent, sName, 1);

            oNodeByName.Net.Connect((Node)oResult.Nodes[0]);

            return oResult;
        }


    }
}

using System;
using System.Collections;

namespace RapidHDL
{
	/// <summary>
	/// A way of collecting together a set of Nodes
	/// </summary>
	public class NodeVector
	{
		/// <summary>
		/// Last classification from OrganizeNodeStructure, or the value set through NodeStructure;
		/// starts as Unknown.
		/// </summary>
		NetStructure eNodeStructure;
		ArrayList oNodes;      // The Nodes that make up the vector
		int iSize;
		Component oParentComponent;
		NodeFlowType eNodeFlowType;
		string sName;

		public NodeVector(Component poParentComponent, string psName, int piSize) : this(poParentComponent, psName, piSize, NodeFlowType.Passthrough) {}

		public NetStructure ForcedNodeStructure = NetStructure.Unknown;
	

		/// <summary>
		/// Creates one Node per bit, each holding its bit index, and registers this vector with the
		/// parent under psName.
		/// </summary>
		public NodeVector(Component poParentComponent, string psName, int piSize, NodeFlowType peNodeFlowType)
		{
			oParentComponent = poParentComponent;
			iSize = piSize;
			eNodeFlowType = peNodeFlowType;
			sName =psName;

			oNodes = new ArrayList(piSize);

			for (int i=0; i < iSize; i++)
			{
				Node oNode = new Node(this, i);
				oNodes.Add(oNode);
			}
			poParentComponent.NodeVectors.Add(psName, this);
			eNodeStructure = NetStructure.Unknown;
		}

		public NodeFlowType NodeFlowType 
		{
			get {return eNodeFlowType;}
			set {eNodeFlowType = value;}
		}
		/// <summary>
		/// Name of the Vector
		/// </summary>
		public string Name
		{
			get { return sName; }
		}

		/// <summary>
		/// Width of the Vector
		/// </summary>
		public int Size
		{
			get {return iSize;}
		}

		/// <summary>
		/// Returns a node with a given Index
		/// </summary>
		public Node this[int piIndex]
		{
			get { return (Node) oNodes[piIndex]; }
			set { ConnectNode(piIndex, value); }
		}

		public ArrayList Nodes
		{
			get { return oNodes; }
			set 
			{
				// Each incoming node is connected at its own Position, not at its place in the
				// list.
				foreach (Node oNode in value)
				{
					ConnectNode(oNode.Position, oNode);
				}}
		}

		public NodeVector Connection
		{
			set {ConnectNodeVector(value);}
		}

		public Component ParentComponent
		{
			get {return oParentComponent;}
		}

		public void Resize()
		{
		}

		/// <summary>
		/// Connects two nodevectors together
		/// </summary>
		public void ConnectNodeVector(NodeVector poNodeVector)
		{
			// Connects the source's full range onto this vector; ConnectSubset trims the longer
			// side, so widths may differ.
			ConnectSubset(poNodeVector, 0, poNodeVector.Nodes.Count-1);
		}

		/// <summary>
		/// Returns this vector when it is already at least iWidth wide. Otherwise it builds a wider
		/// vector with the upper bits tied to zero. Example: a 3-bit vector padded to 8 keeps bits
		/// 0-2 and takes bits 3-7 from a 5-bit zero constant.
		/// </summary>
		public NodeVector PadZero(Component poComponent, int iWidth)
		{
			if (Nodes.Count >= iWidth) 
				return this;
			else
			{
				string sPadName = poComponent.NewNodeVectorName(Name+iWidth.ToString()+"_pad_0");
				NodeVector nvPad = poComponent.CreateNodeVector(sPadName, iWidth);
				nvPad.ConnectSubset(this, 0, Nodes.Count -1);
				int iPadBits = iWidth - Nodes.Count;
				Constant conPad=null;
				string sConstName = Name+"_const_zeros_"+iPadBits.ToString();
				// The zero constant is looked up by name first, so padding the same vector by the
				// same amount again reuses it.
				if (poComponent.Components.ContainsKey(sConstName))
					conPad = (Constant) poComponent.Components[sConstName];
				else
					conPad = new Constant(poComponent, sConstName, iPadBits, 0);
				nvPad.ConnectSubset(Nodes.Count, iWidth-1, conPad.OutputNodes, 0, iPadBits-1);
				return nvPad;
			}
		}

		public void ConnectNode(int piIndex, Node poNode)
		{
			// Merges the two nets, so every node already on either net ends up joined.
			Node oNode = (Node) oNodes[piIndex];
			oNode.Net.Connect(poNode.Net);
		}

		public string NodeVectorAsStringSubset(int piStartBit, int piEndBit, bool pbPadLeft)
		{
			return Conversion.SelectBinarySubset(NodeVectorAsString, piStartBit, piEndBit, pbPadLeft);
		}


		public string NodeVectorAsString
		{
			get 
			{
				// Bit 0 is the rightmost character. Each node is prepended, so the highest index
				// ends up leftmost.
				int iSize = oNodes.Count;
				string sValue = "";
				for (int i=0; i < iSize; i++)
				{
					Node oNode = (Node) oNodes[i];

					sValue = oNode.NodeStateAsChar + sValue;
				}
					return sValue;}
			set   
			{
				// Only the rightmost Size characters are used, so "10110" into a 3-bit vector sets
				// "110". A shorter string leaves the upper bits Undefined.
				int iSize = value.Length;
				if (iSize > oNodes.Count)
					iSize = oNodes.Count;
				int i=0;
				for (; i < iSize; i++)
				{
					Node oNode = (Node) oNodes[i];
					oNode.NodeStateAsChar = value[value.Length-i-1];
				}
				for (i = iSize; i < oNodes.Count; i++)
				{
					Node oNode = (Node) oNodes[i];
					oNode.NodeState = NodeState.Undefined;
				}
			}
		}

		public override String ToString()
		{ return NodeVectorAsString;
		}

		public string HirarchicalName
		{
			get {return oParentComponent.HirarchicalName + "." + Name;}
		}

		public void ConnectSubset(int piThisStart, int piThisEnd, NodeVector pnvSource, int piSourceStart, int piSourceEnd)
		{
			//First sort out inconsistant start/ends
			int iSourceStart = piSourceStart;
			int iSourceEnd = piSourceEnd;
			// Each range is put in ascending order first, so a reversed range does not reverse the
			// bit order.
			if (iSourceStart > iSourceEnd)
			{
				iSourceStart = iSourceEnd;
				iSourceEnd = piSourceStart;
			}

			int iThisStart = piThisStart;
			int iThisEnd = piThisEnd;
			if (iThisStart > iThisEnd)
			{
				iThisStart = iThisEnd;
				iThisEnd = piThisStart;
			}

			// The longer range is cut to the shorter one's length from its start. Example: this
			// 0..7 against source 2..4 connects this 0..2 to source 2..4.
			if (iThisEnd - iThisStart > iSourceEnd - iSourceStart)
			{
				iThisEnd = iThisStart + (iSourceEnd - iSourceStart);
			}

			if (iThisEnd - iThisStart < iSourceEnd - iSourceStart)
			{
				iSourceEnd = iSourceStart + (iThisEnd - iThisStart);
			}

			int j = iSourceStart;
			for (int i = iThisStart; i <= iThisEnd; i++)
			{
				ConnectNode(i, pnvSource[j]);
				j++;
			}
		}

		public void ConnectSubset(NodeVector pnvSource, int piSourceStart, int piSourceEnd)
		{
			ConnectSubset(0, iSize-1, pnvSource, piSourceStart, piSourceEnd);
		}

		/// <summary>
		/// Call this function to work our what the current structure of 
		/// an NodeVector will be, as determined now.  In order to determine
		/// structure, all the Nets that drive this NodeVector must have
		/// their origins determined.
		/// </summary>
		public NetStructure OrganizeNodeStructure()
		{

			// The first classification that is not Unknown sets the result. Any later node that
			// differs makes it Mixed. An empty vector stays Unknown.
			eNodeStructure = NetStructure.Unknown;
			foreach (Node oNode in oNodes)
			{
				if (eNodeStructure == NetStructure.Unknown)
					eNodeStructure = oNode.OrganizeNetStructure();
				else
				{
					if (eNodeStructure != oNode.OrganizeNetStructure())
						eNodeStructure = NetStructure.Mixed;
				}
				oParentComponent.ComponentVerilog.VerilogTraceLog("Classified Node", oNode);
			}
			return eNodeStructure;

		}

		/// <summary>
		/// A property that allows users to view and change the classification
		/// of the structure of a NodeVector.
		/// </summary>
		internal NetStructure NodeStructure
		{
			get {return eNodeStructure;}
			set {eNodeStructure = value;}
		}

		/// <summary>
		/// A helper function that helps organize data to be written
		/// to a log.
		/// </summary>
		public string GetLogIdString(LogType peLogType)
		{
			string sRows = "{NodeVector: " + HirarchicalName + " [";
			
			if (peLogType == LogType.VerilogTrace)
			{
				sRows += "NodeFlowType=" + NodeFlowType;
				sRows += ",Size=" + Size;
				sRows += ",NodeStructure=" + eNodeStructure;
			}
			sRows += "]}";
			return sRows;
		}

		public void AssignNodeStates(NodeVector pnAssignFrom)
		{
			NodeVectorAsString = pnAssignFrom.NodeVectorAsString;
		}

		/// <summary>
		/// Unlike the NodeVectorAsString setter, this forces the state on each node's net. Case is
		/// ignored, and any character other than 0, 1 or z, including x, forces Undefined.
		/// </summary>
		public void ForceNodeStatesAsString(string psValue)
		{
			int iSize = psValue.Length;
			if (iSize > oNodes.Count)
				iSize = oNodes.Count;
			int i = 0;
			for (; i < iSize; i++)
			{
				Node oNode = (Node) oNodes[i];
				String sC = psValue[psValue.Length-i-1].ToString().ToLower();
				switch (sC)
				{
					case "0":
						oNode.Net.ForceNodeState(NodeState.Low);
					break;
					case "1":
						oNode.Net.ForceNodeState(NodeState.High);
					break;
					case "z":
						oNode.Net.ForceNodeState(NodeState.Tri);
					break;
					default:
						oNode.Net.ForceNodeState(NodeState.Undefined);
					break;
				}

			}
			for (i = iSize; i < oNodes.Count; i++)
			{
				Node oNode = (Node) oNodes[i];
				oNode.Net.ForceNodeState(NodeState.Undefined);
			}
		}

		/// <summary>
		/// Check if this NodeVector is connected to another NodeVector
		/// </summary>
		public bool IsNodeVectorConnected(NodeVector pnvCheck)
		{
			// Connected means same width, with each bit sharing a net with the bit at the same
			// index.
			if (pnvCheck == this)
				return true;

			if (pnvCheck.Nodes.Count != Nodes.Count)
				return false;

			for (int i=0; i < Nodes.Count; i++)
			{ 
				Node oNodeToCheck = (Node) pnvCheck.Nodes[i];
				Node oMyNode = (Node) Nodes[i];
				if (!oNodeToCheck.Net.ContainsNode(oMyNode))
					return false;
			}
			return true;
		}

		public string SimulatedNodeVectorAsString
		{
			get {return NodeVectorAsString;}
			set 
			{
				// All nets are destabilized before any bit changes, so driven logic is redriven
				// once after the whole value is set rather than per bit.
				SimulationDestabilze();
				NodeVectorAsString = value;
				SimulationStabilze();
			}
		}
		

		private void SimulationDestabilze()
		{
			// Destabilize all the nets before changing their value
			foreach (Node oNode in Nodes)
			{ oNode.Net.SimulationDestabilizeNet(); }
		}

		private void SimulationStabilze()
		{
			// Stabilize all the nets after changing their value,
			// causing all logic driven by these nets to be redriven
			foreach (Node oNode in Nodes)
			{ oNode.Net.SimulationStabilizeNet(); }

		}


		/// <summary>
		/// The width of the NodeVector
		/// </summary>
		public int Width
		{ get {return Nodes.Count;}
		}


		/// <summary>
		/// Produce a new NodeVector that is connected to the nodes
		/// of this NodeVector from piStart to piEnd.
		/// </summary>
		public NodeVector Subset(Component poParentComponent, int piStart, int piEnd)
		{
			// Width counts both ends whatever their order; for example 7,4 gives 4 bits.
			int iWidth = piEnd - piStart;
			iWidth = System.Math.Abs(iWidth) + 1;
			string sName = Name + "_s"+piStart.ToString()+ "_e"+ piEnd;
			sName = poParentComponent.NewNodeVectorName(sName);
			NodeVector nvSubset = new NodeVector(poParentComponent, sName, iWidth);
			ConnectSubset(piStart, piEnd, nvSubset, 0, nvSubset.Nodes.Count - 1);
			return nvSubset;
		}

		/// <summary>
		/// Produce a new NodeVector that is connected to the nodes
		/// of this NodeVector from piStart to piEnd.
		/// </summary>
		public NodeVector this[int piStart, int piEnd]
		{
			get 
			{return Subset(ParentComponent, piStart, piEnd);}
		}

		/// <summary>
		/// Function to join NodeVector operator
		/// </summary>
		public NodeVector Join(NodeVector pnvB)
		{
			// Connects pnvB onto this vector and returns this so joins can be chained.
			Connection = pnvB;
			return this;
		}

		/// <summary>
		/// Not operator overload
		/// </summary>
		public static NodeVector operator !(NodeVector pnvA)
		{
			// New operator components are created in the left operand's parent component.
			return Operators.NOT(pnvA.ParentComponent, pnvA);
		}

		/// <summary>
		/// Or operator overload
		/// </summary>
		public static NodeVector operator | (NodeVector pnvA, NodeVector pnvB)
		{
			return Operators.OR(pnvA.ParentComponent, pnvA, pnvB);
		}

		/// <summary>
		/// And operator overload
		/// </summary>
		public static NodeVector operator & (NodeVector pnvA, NodeVector pnvB)
		{
			return Operators.AND(pnvA.ParentComponent, pnvA, pnvB);
		}

		/// <summary>
		/// Function to join NodeVector constant operator
		/// </summary>
		public NodeVector Join(int piConstant)
		{
			// The constant is made at this vector's width.
			return Join(Operators.CONST(ParentComponent, piConstant, Width));
		}

		public NodeVector Alias(string psName)
		{
			// The alias is a new vector of the same width in the parent component, wired onto this
			// one.
			NodeVector nvTemp = ParentComponent.CreateNodeVector(psName, Nodes.Count);
			nvTemp.Join(this);
			return nvTemp;
		}
	}
}

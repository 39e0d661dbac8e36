using System;

namespace RapidHDL
{
	/// <summary>
    /// This class generates an output that is always a given value.
	/// </summary>
	public class Constant : Component
	{
		/// <summary>
		/// The output of this component is a constant based on the value given in
		/// the constructor
		/// </summary>
		public NodeVector OutputNodes;
		int iValue;
		string sValue;

		/// <summary>
		/// The constructor assigns a value and width to the constant
		/// </summary>
		public Constant(Component poParentComponent, string psName, int piWidth, int piValue)
			:base (poParentComponent, psName)
		{
			// With this constructor sValue stays empty, so iValue is expanded to piWidth bits.
			OutputNodes = CreateNodeVector("DATA_O", piWidth, NodeFlowType.Source);
			iValue = piValue;
			sValue = "";
		}

		/// <summary>
		/// The constructor assigns a value to the constant.  Width
		/// is determined by the value.
		/// </summary>
		public Constant(Component poParentComponent, string psName, int piValue)
			:base (poParentComponent, psName)
		{
			// Width is taken from the binary string of piValue, and that string is the value used.
			sValue = Conversion.IntToBinaryString(piValue);
			OutputNodes = CreateNodeVector("DATA_O", sValue.Length, NodeFlowType.Source);
			iValue = 0;
		}

		/// <summary>
		///  The constructor assigns a value to the constant.  Width
		/// is determined by the value.
		/// </summary>
		public Constant(Component poParentComponent, string psName, string psValue)
			:base (poParentComponent, psName)
		{
			OutputNodes = CreateNodeVector("DATA_O", psValue.Length, NodeFlowType.Source);
			iValue = 0;
			sValue = psValue;
		}
		/// <summary>
		/// Effectively, the Constant Component is the same as the implementation
		/// of the sampling of a single value from the Verilog world.  Thus Generate
		/// Structure will connect the nodes of the NodeVector representing the
		/// output the NodeState of NodeState.High if the Nth bit of the value
		/// generated as a binary string is a 1 and will create a NodeState of
		/// NodeState.Low otherwise
		/// depthpoints: Constant: width
		/// </summary>
		public override void GenerateStructure()
		{
			if (sValue == "")
				OutputNodes.NodeVectorAsString = Conversion.IntToBinaryString(iValue, OutputNodes.Nodes.Count);
			else
				OutputNodes.NodeVectorAsString = sValue;
		}

		/// <summary>
		/// Cycles the component's stability at simulation start.
		/// </summary>
		public override bool InitializeSimulation()
		{
			SimulationDestabilizeComponent();
			SimulationStabilizeComponent();
			return (true);
		}


		public override bool TransformStructureToVerilog()
		{
			// Emits a sized binary literal; for example width 4 and value 2 gives 4'b0010.
			if (sValue == "")
				ComponentVerilog.WriteVerilogText("assign " + OutputNodes.Name + " = " + OutputNodes.Nodes.Count+ "'b" + Conversion.IntToBinaryString(iValue, OutputNodes.Nodes.Count) +";", 2);
			else
				ComponentVerilog.WriteVerilogText("assign " + OutputNodes.Name + " = " + OutputNodes.Nodes.Count+ "'b" + sValue +";", 2);
			return true;
		}
	}
}

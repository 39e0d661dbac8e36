/*
 * Builds a two-input XOR out of a NOT gate, two AND gates and an OR gate, so Out = (In0 AND NOT
 * In1) OR (NOT In0 AND In1). The constructor allocates the vectors, creates the gates and wires
 * them at once. The test hooks create an instance and check it on all four input pairs and on an
 * unknown input.
 */
namespace RapidHDL
{
	/// <summary>
	/// Summary description for Xor.
	/// </summary>
	public class Xor : Component
	{
		public NodeVector InputNodes;
		public NodeVector OutputNodes;

		NotGate oNotGate;
		AndGate oAnd1;
		AndGate oAnd2;
		OrGate oOr;


		public Xor(Component poParentComponent, string psName) : base(poParentComponent, psName)
		{
			// Allocate wire vectors
			InputNodes = CreateNodeVector("In", 2);
			OutputNodes = CreateNodeVector("Out", 1);

			// Create Subcomponents
			oNotGate = new NotGate(this, "notGate", 2);
			oAnd1 = new AndGate(this, "and1", 2);
			oAnd2 = new AndGate(this, "and2", 2);
			oOr = new OrGate(this, "orGate", 2);

			// Wire them all up
			oNotGate.InputNodes.ConnectNodeVector(InputNodes);
			// and1 computes In0 AND NOT In1, using the NOT gate's bit 1.
			oAnd1.InputNodes[0] = InputNodes[0];
			oAnd1.InputNodes[1] = oNotGate.OutputNodes[1];
			// and2 computes NOT In0 AND In1. With both inputs 1, both AND gates give 0 and the
			// output is 0.
			oAnd2.InputNodes[0] = oNotGate.OutputNodes[0];
			oAnd2.InputNodes[1] = InputNodes[1];
			oOr.InputNodes[0] = oAnd1.OutputNodes[0];
			oOr.InputNodes[1] = oAnd2.OutputNodes[0];
			OutputNodes[0] = oOr.OutputNodes[0];
		}


		protected override Component TestBuildStructure(Component poTopComponent, string psTestName)
		{
			return new Xor(poTopComponent, "testXor");
		}


		/// <summary>
		/// Each case sets both inputs, clocks once and compares the output. The label of the first
		/// failing case is returned, and "" when all pass.
		/// </summary>
		protected override string TestComponent(Clock poClock, Component poTestComponent, string psTestName)
		{
			string sError;
			Xor oTestComponent = (Xor)poTestComponent;

			/************/
			sError = "01 = 1";
			oTestComponent.InputNodes.NodeVectorAsString = "01";
			poClock.DoClock(1);
			if (oTestComponent.OutputNodes.NodeVectorAsString != "1")
				return sError;
			/************/
			sError = "10 = 1";
			oTestComponent.InputNodes.NodeVectorAsString = "10";
			poClock.DoClock(1);
			if (oTestComponent.OutputNodes.NodeVectorAsString != "1")
				return sError;
			/************/
			sError = "00 = 0";
			oTestComponent.InputNodes.NodeVectorAsString = "00";
			poClock.DoClock(1);
			if (oTestComponent.OutputNodes.NodeVectorAsString != "0")
				return sError;
			/************/
			sError = "11 = 0";
			oTestComponent.InputNodes.NodeVectorAsString = "11";
			poClock.DoClock(1);
			if (oTestComponent.OutputNodes.NodeVectorAsString != "0")
				return sError;

			/**** perform X test on input */
			sError = "1x = x";
			// An unknown input bit must carry through to an unknown output rather than settle to 0
			// or 1.
			oTestComponent.InputNodes.NodeVectorAsString = "1x";
			poClock.DoClock(1);
			if (oTestComponent.OutputNodes.NodeVectorAsString != "x")
				return sError;

			return "";
		}

	} //class Xor
} 	// namespace RapidHDL

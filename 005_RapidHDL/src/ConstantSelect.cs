using System;

namespace RapidHDL
{
	/// <summary>
	/// This component selects either a constant or the input depending on a select signal.
	/// <depthpoints>
	/// Not (psName_not_sel): piWidth
	/// Grid :iWidth x 2 plus (psName_and): piWidth 
	/// </depthpoints>
	/// </summary>
	internal class ConstantSelect : Component
	{
		/// <summary>
		/// This is an input node vector
		/// </summary>
		public NodeVector InNodes;
		/// <summary>
		/// This is an output nodevector
		/// </summary>
		public NodeVector OutNodes;
		/// <summary>
		/// This is a select signal, with width 1
		/// </summary>
		public NodeVector SelIn;

		int iConstant;

		/// <summary>
		/// Constructor makes a component cpable of sending a constant through a pipe when the SelIn is high,
		/// or sending the input through a pipe when SelIn is low. 
		/// </summary>
		/// <param name="piWidth">The width of the input, output an constant vectors</param>
		/// <param name="piConstant">The constant to be sent through a pipe</param>
		/// <param name="poParentComponent">The ParentComponent, similar to other componenet constructibs</param>
		/// <param name="psName">This name should be unique within the component</param>
		public ConstantSelect(Component poParentComponent, string psName, int piWidth, int piConstant) : base(poParentComponent, psName)
		{
			// The select
			SelIn = CreateNodeVector("SEL_I", 1);

			// Input
			InNodes = CreateNodeVector("DATA_I", piWidth);

			// Output
			OutNodes = CreateNodeVector("DATA_O", piWidth);

			// Only the value is stored here; the gates are built in GenerateStructure.
			iConstant = piConstant;
		}


		/// <summary>
		/// Per bit, a constant 0 becomes an AND of input and not-select, which forces 0 when select
		/// is high. A constant 1 becomes an OR of input and select, which forces 1. Example:
		/// constant 2 at width 4 is "0010", so bit 1 uses an OR and bits 0, 2 and 3 use ANDs.
		/// </summary>
		public override void GenerateStructure()
		{
			Not notSel = null;
			string sBinary = Conversion.IntToBinaryString(iConstant, InNodes.Nodes.Count);
			// sBinary is read from its right end, so bit i of the vector takes the i-th character
			// from the right.
			int iLast = sBinary.Length -1;
			for (int i = 0; i < InNodes.Nodes.Count; i++)
			{
				if (sBinary[iLast-i] == '0')
				{
					// A single inverter is created the first time it is needed and shared by every
					// AND gate; it is never built for an all-ones constant.
					if (notSel == null)
					{
                        notSel = new Not(this, "not_sel");
						notSel.InputNodes[0] = SelIn[0];
					}
                    AndGate aGate = new AndGate(this, "and" + i.ToString(), 2);
					aGate.InputNodes[0] = InNodes[i];
					aGate.InputNodes[1] = notSel.OutputNodes[0];
					OutNodes[i] = aGate.OutputNodes[0];
				}
				else
				{
                    OrGate oGate = new OrGate(this, "or" + i.ToString(), 2);
					oGate.InputNodes[0] = InNodes[i];
					oGate.InputNodes[1] = SelIn[0];
					OutNodes[i] = oGate.OutputNodes[0];
				}
			}
		}

		protected override Component TestBuildStructure(Component poTopComponent, string psTestName)
		{
			return new ConstantSelect(poTopComponent, "testConstantSelect", 4, 2);
		}

		protected override string TestComponent(Clock poClock, Component poTestComponent, string psTestName)
		{
			string sTest;
			string sExpected;
			string sGotten;
			ConstantSelect oConstSelect = (ConstantSelect) poTestComponent;
		
			sTest = "select constant";
			sExpected = "0010";
			oConstSelect.InNodes.NodeVectorAsString = "1010";
			oConstSelect.SelIn.NodeVectorAsString = "1";
			sGotten = oConstSelect.OutNodes.NodeVectorAsString;
			if (sExpected != sGotten)
				return sTest + " - expected: " + sExpected + " got " + sGotten;

			sTest = "select input";
			sExpected = "1010";
			oConstSelect.SelIn.NodeVectorAsString = "0";
			sGotten = oConstSelect.OutNodes.NodeVectorAsString;
			if (sExpected != sGotten)
				return sTest + " - expected: " + sExpected + " got " + sGotten;


			sTest = "select undefined";
			// With select undefined, only the AND bits whose input is 1 stay undefined. Bit 3
			// gives 1 AND x, which is x. Bit 1's OR with input 1 stays 1.
			sExpected = "x010";
			oConstSelect.InNodes.NodeVectorAsString = "1010";
			oConstSelect.SelIn.NodeVectorAsString = "x";
			sGotten = oConstSelect.OutNodes.NodeVectorAsString;
			if (sExpected != sGotten)
				return sTest + " - expected: " + sExpected + " got " + sGotten;

			sTest = "input undefined, const selected";
			sExpected = "0010";
			// When the constant is selected, the AND gate for bit 0 outputs 0 even with input x.
			oConstSelect.InNodes.NodeVectorAsString = "101x";
			oConstSelect.SelIn.NodeVectorAsString = "1";
			sGotten = oConstSelect.OutNodes.NodeVectorAsString;
			if (sExpected != sGotten)
				return sTest + " - expected: " + sExpected + " got " + sGotten;

			sTest = "input undefined, and selected";
			sExpected = "101x";
			oConstSelect.InNodes.NodeVectorAsString = "101x";
			oConstSelect.SelIn.NodeVectorAsString = "0";
			sGotten = oConstSelect.OutNodes.NodeVectorAsString;
			if (sExpected != sGotten)
				return sTest + " - expected: " + sExpected + " got " + sGotten;

			return "";
		}


	}
}

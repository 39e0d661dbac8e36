/*
 * Inverts a vector bit by bit, with one Not component per bit placed on In and Out at the same
 * index. The self test builds a 3-bit instance and clocks once per case. It returns the message of
 * the first case whose output differs, or an empty string when all cases match.
 */
namespace RapidHDL
{
	public class NotGate : Component
	{
		public NodeVector InputNodes;
		public NodeVector OutputNodes;

		private Not[] oNots;
		private int iInputWidth;

		#region Constructor
		public NotGate(Component poParentComponent, string psName, int piInputWidth) : base(poParentComponent, psName)
		{				
			iInputWidth = piInputWidth;

			this.InputNodes = this.CreateNodeVector ("In", iInputWidth);
			this.OutputNodes = this.CreateNodeVector ("Out", iInputWidth);

			oNots = new Not[iInputWidth];

			for (int iLoop = 0; iLoop < iInputWidth; iLoop ++)
			{
				oNots[iLoop] = new Not(this, "not" + iLoop.ToString());
				oNots[iLoop].InputNodes[0] = InputNodes[iLoop];
				oNots[iLoop].OutputNodes[0] = OutputNodes[iLoop];
			}
		}

		protected override Component TestBuildStructure(Component poTopComponent, string psTestName)
		{
			return new NotGate (poTopComponent, "testNotGate", 3);
		}

		protected override string TestComponent (Clock poClock, Component poTestComponent, string psTestName)
		{
			NotGate oTestComponent = (NotGate)poTestComponent;

			string sErrorMessage = "";

			// The message is set before each case so that a failure returns the case that failed.
			sErrorMessage = "001 = 110";
			oTestComponent.InputNodes.NodeVectorAsString = "001";
			poClock.DoClock(1);

			if (oTestComponent.OutputNodes.NodeVectorAsString != "110")
				return sErrorMessage;

			sErrorMessage = "111 = 000";
			oTestComponent.InputNodes.NodeVectorAsString = "111";
			poClock.DoClock(1);

			if (oTestComponent.OutputNodes.NodeVectorAsString != "000")
				return sErrorMessage;

			// An unknown x input bit must come out as x, not as a 0 or a 1.
			sErrorMessage = "x01 = x10";
			oTestComponent.InputNodes.NodeVectorAsString = "x01";
			poClock.DoClock(1);

			if (oTestComponent.OutputNodes.NodeVectorAsString != "x10")
				return sErrorMessage;

			return "";
		}
		#endregion
	}
}

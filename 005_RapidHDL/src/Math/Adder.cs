using System;

namespace RapidHDL.Math
{
    /// <summary>
    ///  component that adds two input signals with an optional carry
    /// </summary>
    public class Adder : Component
    {
        #region Member variables and constructor

        /// <summary>
        ///  group of nodes that represents a single input signal
        /// </summary>
        public NodeVector InputNodesA;
        /// <summary>
        /// Width may differ from InputNodesA; the extra high bits of the wider input go through
        /// half adders.
        /// </summary>
        public NodeVector InputNodesB;
        public NodeVector OutputNodes;
        /// <summary>
        /// Null when the adder was built without carry-in; GenerateStructure branches on that.
        /// </summary>
        public NodeVector Carry;

        /// <summary>
        /// Create the structure of the Adder component, thus placing
        /// all of the gates in a component heirarchy.
        /// </summary>
        public Adder(Component poParentComponent, string psName,
          int piWidthA, int piWidthB, bool pbCarry)
          : base(poParentComponent, psName)
        {
            InputNodesA = CreateNodeVector("InA", piWidthA);
            InputNodesB = CreateNodeVector("InB", piWidthB);
            if (pbCarry)
            {
                Carry = CreateNodeVector("Carry", 1);
            }
            // One bit wider than the wider input, so the final carry always fits. For example,
            // 4-bit plus 3-bit gives a 5-bit sum.
            OutputNodes = CreateNodeVector("Out",
              Utility.WidestNodeVector(InputNodesA, InputNodesB) + 1);
        }
        #endregion

        #region Structure Generation

        /// <summary>
        /// Create the underlying structure for this instance of
        /// an adder.
        /// </summary>
        public override void GenerateStructure()
        {
            HalfAdder mHA;
            FullAdder mFA;
            Node mNodeC;
            int iWidth;

            // Without carry-in, bit 0 needs only a half adder. Throughout, OutputNodes[0] of an
            // adder cell is its carry and OutputNodes[1] is its sum bit.
            if (Carry == null)
            {
                mHA = new HalfAdder(this, "LeftBit");
                mHA.InputNodes[0] = InputNodesA[0];
                mHA.InputNodes[1] = InputNodesB[0];
                mHA.OutputNodes[1] = OutputNodes[0];
                mNodeC = mHA.OutputNodes[0];
            }
            else
            {
                mFA = new FullAdder(this, "LeftBit");
                mFA.InputNodes[0] = InputNodesA[0];
                mFA.InputNodes[1] = InputNodesB[0];
                mFA.InputNodes[2] = Carry[0];
                mFA.OutputNodes[1] = OutputNodes[0];
                mNodeC = mFA.OutputNodes[0];
            }
            // we want to terminate the summation at the narrowest
            // of the two inputs
            iWidth = InputNodesA.Nodes.Count;

            // generate the necessary full adders, the remaining bits
            // of the wider input are terminated with half-adders
            if (iWidth > InputNodesB.Nodes.Count)
            {
                iWidth = InputNodesB.Nodes.Count;
            }
            // Starts at 1 because bit 0 was handled above. Each cell takes the previous cell's
            // carry, forming a ripple chain up to the narrower width.
            for (int i = 1; i < iWidth; i++)
            {
                mFA = new FullAdder(this, "AddBit" + i.ToString());
                mFA.InputNodes[0] = InputNodesA[i];
                mFA.InputNodes[1] = InputNodesB[i];
                mFA.InputNodes[2].Net.Connect(mNodeC);
                mFA.OutputNodes[1] = OutputNodes[i];
                mNodeC = mFA.OutputNodes[0];
            }

            // check to see if we have more bits in the A input
            // and terminate them with HAs
            if (iWidth < InputNodesA.Nodes.Count)
            {
                // Above the narrower width only one operand bit remains, so a half adder adds it
                // to the running carry.
                for (int i = iWidth; i < InputNodesA.Nodes.Count; i++)
                {
                    mHA = new HalfAdder(this, "AddBit" + i.ToString());
                    mHA.InputNodes[0] = InputNodesA[i];
                    mHA.InputNodes[1].Net.Connect(mNodeC);
                    mHA.OutputNodes[1] = OutputNodes[i];
                    mNodeC = mHA.OutputNodes[0];
                }
            }

            // check to see if we have more bits in the B input
            // and terminate them with HAs
            if (iWidth < InputNodesB.Nodes.Count)
            {
                // At most one of this loop and the A loop runs, since iWidth equals the narrower
                // width.
                for (int i = iWidth; i < InputNodesB.Nodes.Count; i++)
                {
                    mHA = new HalfAdder(this, "AddBit" + i.ToString());
                    mHA.InputNodes[0] = InputNodesB[i];
                    mHA.InputNodes[1].Net.Connect(mNodeC);
                    mHA.OutputNodes[1] = OutputNodes[i];
                    mNodeC = mHA.OutputNodes[0];
                }
            }

            // last bit of the sum is the carry
            OutputNodes[OutputNodes.Nodes.Count - 1].Net.Connect(mNodeC);
        }
        #endregion

        #region Test stuff

        /// <summary>
        ///  build implementation of the adder
        /// </summary>
        protected override Component TestBuildStructure(Component poTopComponent,
          string psTestName)
        {
            // Unequal widths (4 and 3) with carry-in exercise the full-adder, half-adder and
            // carry-in paths together.
            return new Adder(poTopComponent,
              "testAdder", 4, 3, true);
        }

        /// <summary>
        /// Returns an empty string when all cases pass, otherwise the first failing equation. The
        /// strings are written most significant bit first.
        /// </summary>
        protected override string TestComponent(Clock poClock,
          Component poTestComponent, string psTestName)
        {
            // this is the tester for the Adder, method is to run
            // some test cases that comprehensively test the implementation
            // for the precision with which we are implementing it, and
            // then return an error string if it failed any of the
            // tests

            string sError;        // error message;
            string sRegA;
            string sRegB;
            string sCarry;
            string sSum;
            Adder MyAdder = (Adder)poTestComponent;

            sRegA = "0000";
            sRegB = "011";
            sCarry = "1";
            sSum = "00100";
            // The equation text is built before driving the inputs, so a failure reports exactly
            // the case that was applied.
            sError = sRegA + " + " +
                     sRegB + " + " +
                     sCarry + " = " + sSum;

            MyAdder.InputNodesA.NodeVectorAsString = sRegA;
            MyAdder.InputNodesB.NodeVectorAsString = sRegB;
            MyAdder.Carry.NodeVectorAsString = sCarry;
            // Three clock steps are run before the output is read for each case.
            poClock.DoClock(3);
            if (MyAdder.OutputNodes.NodeVectorAsString != sSum)
                return sError;

            sRegA = "0000";
            sRegB = "011";
            sCarry = "0";
            sSum = "00011";
            sError = sRegA + " + " +
                     sRegB + " + " +
                     sCarry + " = " + sSum;

            MyAdder.InputNodesA.NodeVectorAsString = sRegA;
            MyAdder.InputNodesB.NodeVectorAsString = sRegB;
            MyAdder.Carry.NodeVectorAsString = sCarry;
            poClock.DoClock(3);
            if (MyAdder.OutputNodes.NodeVectorAsString != sSum)
                return sError;

            sRegA = "1000";
            sRegB = "011";
            sCarry = "0";
            sSum = "01011";
            sError = sRegA + " + " +
                     sRegB + " + " +
                     sCarry + " = " + sSum;

            MyAdder.InputNodesA.NodeVectorAsString = sRegA;
            MyAdder.InputNodesB.NodeVectorAsString = sRegB;
            MyAdder.Carry.NodeVectorAsString = sCarry;
            poClock.DoClock(3);
            if (MyAdder.OutputNodes.NodeVectorAsString != sSum)
                return sError;

            sRegA = "1100";
            sRegB = "011";
            sCarry = "1";
            // 12 + 3 + 1 = 16: the carry ripples through every bit into the top output bit.
            sSum = "10000";
            sError = sRegA + " + " +
                     sRegB + " + " +
                     sCarry + " = " + sSum;

            MyAdder.InputNodesA.NodeVectorAsString = sRegA;
            MyAdder.InputNodesB.NodeVectorAsString = sRegB;
            MyAdder.Carry.NodeVectorAsString = sCarry;
            poClock.DoClock(3);
            if (MyAdder.OutputNodes.NodeVectorAsString != sSum)
                return sError;

            sRegA = "1100";
            sRegB = "111";
            sCarry = "1";
            // 12 + 7 + 1 = 20, the widest case this 4-bit by 3-bit adder is tested with.
            sSum = "10100";
            sError = sRegA + " + " +
                     sRegB + " + " +
                     sCarry + " = " + sSum;
            MyAdder.InputNodesA.NodeVectorAsString = sRegA;
            MyAdder.InputNodesB.NodeVectorAsString = sRegB;
            MyAdder.Carry.NodeVectorAsString = sCarry;
            poClock.DoClock(3);
            if (MyAdder.OutputNodes.NodeVectorAsString != sSum)
                return sError;

            return "";
        }
        #endregion
    }
}

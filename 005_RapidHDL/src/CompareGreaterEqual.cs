/*
 * Builds an unsigned A >= B test from an Adder. Both inputs are brought to the wider width, B is
 * inverted and the carry-in is tied to 1, so the adder forms A - B in two's complement. Its top
 * output bit, the carry out, is 1 exactly when no borrow occurs. The lower bits of the difference
 * are discarded.
 */
namespace RapidHDL
{
    public class CompareGreaterEqual : Component
    {
        //**********************************************
        // Components
        //**********************************************

        //**********************************************
        // Nodes
        //**********************************************
        public NodeVector InputNodesA;
        public NodeVector InputNodesB;
        public NodeVector Output;

        //**********************************************
        // Constructor
        //**********************************************

        public CompareGreaterEqual(Component poParentComponent, string psName, int piWidthA, int piWidthB)
            : base(poParentComponent, psName)
        {
            InputNodesA = this.CreateNodeVector("InA", piWidthA);
            InputNodesB = this.CreateNodeVector("InB", piWidthB);

            Output = this.CreateNodeVector("Out", 1);
        }

        //**********************************************
        // Construction
        //**********************************************

        public override void GenerateStructure()
        {
            int iWidth = InputNodesA.Width;
            if (iWidth < InputNodesB.Width) iWidth = InputNodesB.Width;

            // A >= B    A - B >= 0

            Adder oAdder = new Adder(this, "subtract", iWidth, iWidth, true);

            // Example at width 3: A=5, B=3 gives 5 + 4 + 1 = 10 (1010), so the top bit is 1; A=2,
            // B=3 gives 2 + 4 + 1 = 7 (0111), so the top bit is 0.
            oAdder.Carry.Join(1);
            oAdder.InputNodesA.Join(this.InputNodesA);
            oAdder.InputNodesB.Join(!this.InputNodesB);

            this.Output.Join(oAdder.OutputNodes[iWidth, iWidth]);
            Utility.SinkExtraBits(this, oAdder.OutputNodes[0, iWidth - 1]);

            // Zero Extend the narrower input at the adder port; inverted, B's zeros are ones

            if (this.InputNodesA.Width < this.InputNodesB.Width)
            {
                oAdder.InputNodesA.Subset(this, InputNodesA.Width, iWidth - 1).Join(0);
            }
            if (this.InputNodesB.Width < this.InputNodesA.Width)
            {
                // The constant is iWidth minus B's width in ones: for a 6-bit A and a 4-bit B, the
                // two upper bits of the inverted input are tied to 3 (binary 11).
                oAdder.InputNodesB.Subset(this, InputNodesB.Width, iWidth - 1).Join((1 << (iWidth - InputNodesB.Width)) - 1);
            }
        }

    }
}

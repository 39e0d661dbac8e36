/*
 * Builds a combinational equality test for two node vectors that may differ in width. Paired low
 * bits each go through one XNOR. Bits beyond the shorter vector each go through a NOT, so they
 * must be zero to count as equal. An AND gate over all of these drives the single Out bit.
 */
using System;

namespace RapidHDL
{
    class CompareEqual : Component
    {
        public NodeVector InputNodesA;
        public NodeVector InputNodesB;
        public NodeVector Output;

        public CompareEqual(Component poParentComponent, string psName, int piWidthA, int piWidthB)
            : base(poParentComponent, psName)
        {
            InputNodesA = this.CreateNodeVector("InA", piWidthA);
            InputNodesB = this.CreateNodeVector("InB", piWidthB);
            Output = this.CreateNodeVector("Out", 1);
        }

        public override void GenerateStructure()
        {
            // iWidth becomes the narrower of the two widths, since only that many bits can be
            // paired. Example: A of 4 bits and B of 2 bits gives iWidth 2, XNORs on bits 0 and 1,
            // and NOTs on A bits 2 and 3, so A equals B only when A's two extra bits are 0.
            int iWidth = this.InputNodesA.Nodes.Count;
            if (iWidth > this.InputNodesB.Nodes.Count) iWidth = this.InputNodesB.Nodes.Count;

            AndGate oAndGate = new AndGate(this, "and_all", Utility.WidestNodeVector(this.InputNodesA, this.InputNodesB));
            for (int i = 0; i < iWidth; i++)
            {
                Xnor oXnor = new Xnor(this, "xnor" + i.ToString());
                oXnor.InputNodes[0] = this.InputNodesA[i];
                oXnor.InputNodes[1] = this.InputNodesB[i];
                oXnor.OutputNodes[0] = oAndGate.InputNodes[i];
            }
            if (iWidth < this.InputNodesA.Nodes.Count)
            {
                for (int i = iWidth; i < this.InputNodesA.Nodes.Count; i++)
                {
                    Not oNot = new Not(this, "not" + i.ToString());
                    oNot.InputNodes[0] = this.InputNodesA[i];
                    oNot.OutputNodes[0] = oAndGate.InputNodes[i];
                }
                
            }

            if (iWidth < this.InputNodesB.Nodes.Count)
            {
                for (int i = iWidth; i < this.InputNodesB.Nodes.Count; i++)
                {
                    Not oNot = new Not(this, "not" + i.ToString());
                    oNot.InputNodes[0] = this.InputNodesB[i];
                    oNot.OutputNodes[0] = oAndGate.InputNodes[i];
                }

            }


            oAndGate.OutputNodes.Connection = this.Output;
        }
    }
}

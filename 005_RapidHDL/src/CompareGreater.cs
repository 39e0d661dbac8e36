namespace RapidHDL
{
    /// <summary>
    ///  component that compares two input signals
    /// </summary>
    public class CompareGreater : Component
    {
        #region Member variables and constructor

        /// <summary>
        ///  group of nodes that represents a single input signal
        /// </summary>
        private NodeVector InputNodesA;
        /// <summary>
        /// Bits of the second compared operand; its width may differ from InputNodesA.
        /// </summary>
        private NodeVector InputNodesB;
        /// <summary>
        /// Single-bit result driven by CalculateOutput.
        /// </summary>
        private NodeVector Output;

        /// <summary>
        /// Create the structure of the CompareGreater component, thus placing
        /// the greater-than in a component heirarchy.
        /// </summary>
        public CompareGreater(Component poParentComponent, string psName,
          int piWidthA, int piWidthB)
          : base(poParentComponent, psName)
        {
            // Both inputs are sinks and the result is a source, so the simulator drives InA/InB
            // and reads Out.
            InputNodesA = CreateNodeVector("InA", piWidthA,
              NodeFlowType.Sink);
            InputNodesB = CreateNodeVector("InB", piWidthB,
              NodeFlowType.Sink);
            Output = CreateNodeVector("Out", 1,
              NodeFlowType.Source);
        }
        #endregion

        #region Basic functionality

        /// <summary>
        /// This is the simulation code.
        /// </summary>
        public override void CalculateOutput()
        {
            // convert the input vectors to strings representing
            // binary patterns (we assume that the string represents
            // the same state as the NodeVector)
            string sA = InputNodesA.NodeVectorAsString;
            // Strings of unequal width are padded below, so widths need not match at construction.
            string sB = InputNodesB.NodeVectorAsString;

            // compensate for difference in lengths
            if (sA.Length > sB.Length)
            {
                // Left-padding with '0' keeps the numeric value. For example, "11" against "0101"
                // becomes "0011".
                sB = sB.PadLeft(sA.Length, '0');
            }
            if (sB.Length > sA.Length)
            {
                sA = sA.PadLeft(sB.Length, '0');
            }

            // Do the compare (just a string compare)
            if (string.CompareOrdinal(sA, sB) > 0)
            {
                // Out is "1" only when A's padded bit string orders after B's, that is A > B.
                Output.NodeVectorAsString = "1";
            }
            else
            {
                Output.NodeVectorAsString = "0";
            }


        }


        #endregion

    }
}

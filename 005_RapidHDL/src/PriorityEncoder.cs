namespace RapidHDL
{
    /// <summary>
    /// Returns Highest priority bit.
    /// Bit field of 0000 returns 00.
    /// Bit field if 1111 returns 11
    /// Highest Priority is highest bit.
    /// This can be changed to select the lowest bit by external bit reversing.
    /// </summary>
    class PriorityEncoder : TruthTableComponent
    {
        /// <summary>
        /// Input Data To Be Encoded.
        /// </summary>
        public NodeVector InputNodes;

        /// <summary>
        /// Encoded Output.
        /// </summary>
        public NodeVector OutputNodes;

        /// <summary>
        /// Instantiate a new priority encoder.
        /// </summary>
        /// <param name="poParentComponent">Parent Component</param>
        /// <param name="psName">Name of this component.</param>
        /// <param name="piInputWidth">Width input data.</param>
        /// <param name="piOutputWidth">Output data width. Width of forst is log2(piInputWidth)</param>
        public PriorityEncoder(Component poParentComponent, string psName, int piInputWidth, int piOutputWidth):
            base(poParentComponent, psName)
        {
            // GenerateTruthTable reads these vectors' widths, so they are created before the truth
            // table is requested.
            this.InputNodes = this.CreateNodeVector("In", piInputWidth, NodeFlowType.Sink);
            this.OutputNodes = this.CreateNodeVector("Out", piOutputWidth, NodeFlowType.Source);
            this.GetTruthTable("PriorityEncoder", piInputWidth, piOutputWidth);
        }

        /// <summary>
        /// Generate truth table for this priority encoder.
        /// </summary>
        protected override void GenerateTruthTable()
        {
            int iInWidth = this.InputNodes.Nodes.Count;
            int iOutWidth = this.OutputNodes.Nodes.Count;
            string sInValue, sOutValue;

            // iMax is 2^iInWidth table rows, so 4 inputs give 16. The int overflows at 31 inputs
            // or more.
            int iMax = 1;
            for (int i = 0; i < iInWidth; i++) iMax *= 2;

            int iCodeValue = 0;
            int iNextCodeValue = 1;
            sOutValue = Conversion.IntToBinaryString(0, iOutWidth);

            // The output steps up at each power of two, so it is the index of the highest set bit.
            // For 4 inputs, 0 and 1 map to 0, 2-3 to 1, 4-7 to 2 and 8-15 to 3. Inputs 0 and 1
            // share output 0.
            for (int i = 0; i < iMax; i++)
            {
                sInValue = Conversion.IntToBinaryString(i, iInWidth);
                if (iNextCodeValue == i)
                {
                    sOutValue = Conversion.IntToBinaryString(iCodeValue, iOutWidth);
                    iNextCodeValue *= 2;
                    iCodeValue++;

                }
                TruthTable.AddTableEntry(sInValue, sOutValue);
            }
        }

        /// <summary>
        /// Transform structure to Verilog.
        /// </summary>
        /// <returns>True if succesful</returns>
        public override bool TransformStructureToVerilog()
        {
            this.WriteVerilogLookupTable();
            return true;
        }


    }
}

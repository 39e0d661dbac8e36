namespace RapidHDL
{
    /// <summary>
    /// Counts Up.
    /// </summary>
    public class UpCounter : Component
    {
        /// <summary>
        /// Reset Control Inputs
        /// </summary>
        public NodeVector ResetIn;

        /// <summary>
        /// Count Ouputs.
        /// </summary>
        public NodeVector CountOut;

        /// <summary>
        /// Optional Clock Enable
        /// </summary>
        public NodeVector EnableIn;

        /// <summary>
        /// The controlling clock.
        /// </summary>
        private ClockComponent ClockIn;

        /// <summary>
        /// Value that counter will reset to.
        /// </summary>
        private int iResetValue;

        /// <summary>
        /// Count to Value
        /// </summary>
        private int iCountTo;

        /// <summary>
        /// Bit Width
        /// </summary>
        private int iWidth;

        /// <summary>
        /// The amount the counter counts by on each clock.
        /// </summary>
        private int iCountBy;

        /// <summary>
        /// Is this a rising edge counter?
        /// </summary>
        private bool bRisingEdge;

        /// <summary>
        /// Instantiate new UpCounter.
        /// </summary>
        /// <param name="poParentComponent">Parent component.</param>
        /// <param name="psName">Name of component.</param>
        /// <param name="poClockIn">Clock to control this register.</param>
        /// <param name="piWidth">Bit width of up counter.</param>
        /// <param name="pbEnable">Does this up counter have an enable?</param>
        /// <param name="pbRisingEdge">Is this a rising edge counting register?</param>
        /// <param name="piResetValue">Value to reset to.</param>
        /// <param name="piCountTo">Value at which the counter resets.</param>
        /// <param name="piCountBy">The amount to count up by.</param>
        public UpCounter(Component poParentComponent, string psName, ClockComponent poClockIn, int piWidth, bool pbRisingEdge, bool pbEnable, int piResetValue, int piCountTo, int piCountBy)
            : base(poParentComponent, psName)
        {
            // EnableIn stays null when pbEnable is false. GenerateStructure tests it for null, so
            // the register is then built without an enable.
            if (pbEnable) this.EnableIn = this.CreateNodeVector("ENABLE_I", 1);

            ResetIn = CreateNodeVector("RESET_I", 1);
            CountOut = CreateNodeVector("COUNT_O", piWidth);
            this.iWidth = piWidth;
            iResetValue = piResetValue;
            iCountBy = piCountBy;
            this.bRisingEdge = pbRisingEdge;
            iCountTo = piCountTo;
            this.ClockIn = poClockIn;
        }

        /// <summary>
        /// Generate Structure of this component.
        /// </summary>
        public override void GenerateStructure()
        {

            // A count-by value wider than the counter is capped to all ones at iWidth. For
            // example, width 3 and count-by 10 ("1010") give "111". The adder's B width follows
            // this string.
            string sCountBy = Conversion.IntToBinaryString(iCountBy);
            if (sCountBy.Length > iWidth) 
            {
                sCountBy = new string('1', iWidth);
            }
            string sCountToValue = Conversion.IntToBinaryString(iCountTo);

            // Implementation
            Constant oCountBy = new Constant(this, "count_by", sCountBy);
            RegisterComponent oDownReg = new RegisterComponent(this, "count_reg", ClockIn, this.iWidth, bRisingEdge, !(this.EnableIn == null));
            Adder oAdder = new Adder(this, "adder", iWidth, sCountBy.Length, false);
            ConstantSelect oConstantSelect = new ConstantSelect(this, "reset_to", this.iWidth, this.iResetValue);

            // The limit compare is built only when CountTo is neither all ones nor zero at the
            // counter width; width 4 skips it for 15 and for 0. A match is ORed with ResetIn, so
            // reaching CountTo loads the reset value on the next clock. Reset 0, count-to 5 and
            // count-by 1 give 0,1,2,3,4,5,0.
            if ((sCountToValue != new string('1',iWidth)) && (Conversion.IntToBinaryString(this.iCountTo, iWidth)!= new string('0',iWidth)))
            { 
                // Add limit compare for CountTo value.
                Constant oCountTo = new Constant(this, "count_to", sCountToValue.Length, this.iCountTo);
                CompareEqual oCompareLimit = new CompareEqual(this, "compare_limit", this.iWidth, sCountToValue.Length);
                oCompareLimit.InputNodesA.Connection = oDownReg.OutputNodes;
                oCompareLimit.InputNodesB.Connection = oCountTo.OutputNodes;
                OrGate oResetCompareOr = new OrGate(this, "reset_or", 2);
                oResetCompareOr.InputNodes[0] = oCompareLimit.Output[0];
                oResetCompareOr.InputNodes[1] = this.ResetIn[0];
                oConstantSelect.SelIn[0] = oResetCompareOr.OutputNodes[0];
            }
            else
            {
                // Without a limit compare, only ResetIn selects the reset value.
                oConstantSelect.SelIn[0] = this.ResetIn[0];
            }

            // The register output feeds the adder, and the sum passes through the reset select
            // back into the register. Each enabled clock therefore adds count-by.
            oAdder.InputNodesA.Connection = oDownReg.OutputNodes;
            oAdder.InputNodesB.Connection = oCountBy.OutputNodes;
            oDownReg.InputNodes.Connection = oConstantSelect.OutNodes;
            oConstantSelect.InNodes.Connection = oAdder.OutputNodes;
            this.CountOut.Connection = oDownReg.OutputNodes;

            oDownReg.EnableNodes.Connection = this.EnableIn;
        }
    }
}

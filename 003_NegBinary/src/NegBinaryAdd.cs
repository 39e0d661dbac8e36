/*
 * Builds a lookup-table adder for two negabinary operands of iInputWidth digits each.
 * GenerateTruthTable finds the representable range by trial conversion. It then lists every
 * operand pair as a row, keyed by A's digits followed by B's, with the sum stored in
 * 2*iInputWidth+1 negabinary digits. LowRange and HighRange expose that range once the table is
 * built.
 */
using System;
using RapidHDL;

namespace NegBinary
{
    public class NegBinaryAdd : TruthTableComponent
    {
        public NodeVector InputANodes, InputBNodes;
        public NodeVector OutputNodes;


        private int iInputWidth;

        /// <summary>
        /// Zero until GenerateTruthTable runs, so LowRange and HighRange read 0 before that.
        /// </summary>
        private long lLowRange = 0, lHighRange = 0;

        public NegBinaryAdd(Component poParentComponent, string psName, int piInputWidth)
            : base(poParentComponent, psName)
        {
            iInputWidth = piInputWidth;

            GetTruthTable("NegabinaryAdd", iInputWidth * 2, iInputWidth * 2 + 1);

            InputANodes = CreateNodeVector("InA", iInputWidth, NodeFlowType.Sink);
            InputBNodes = CreateNodeVector("InB", iInputWidth, NodeFlowType.Sink);
            // The output vector has the table's width, 2*width+1.
            OutputNodes = CreateNodeVector("Out", iInputWidth * 2 + 1, NodeFlowType.Source);
        }

        public long LowRange
        {
            get
            {
                return lLowRange;
            }
        }

        public long HighRange
        {
            get
            {
                return lHighRange;
            }
        }

        protected override void GenerateTruthTable()
        {
            long c, a = 0;
            bool fail = false;

            // Raises a until one more step makes LongToNegBinary throw; for 4 digits this bound is
            // 5, and the downward walk below reaches -10.
            while (!fail)
            {
                try
                {
                    Convert.LongToNegBinary(a + 1, iInputWidth);
                    a += 1;
                }
                catch
                {
                    fail = true;
                }
            }
            lHighRange = a;

            fail = false;
            while (!fail)
            {
                try
                {
                    Convert.LongToNegBinary(a - 1, iInputWidth);
                    a -= 1;
                }
                catch
                {
                    fail = true;
                }
            }
            lLowRange = a;

            TruthTable.AddTableEntry("default", new string('X', iInputWidth * 2 + 1));

            // Exhaustive, with (HighRange - LowRange + 1) squared rows: 4 digits give 16 values,
            // 256 rows and sums from -20 to 10.
            for (long k1 = lLowRange; k1 <= lHighRange; k1++)
            {
                for (long k2 = lLowRange; k2 <= lHighRange; k2++)
                {
                    // The stored result is the sum k1 + k2.
                    c = k1 + k2;

                    // A's digits come first in the pattern, B's second.
                    string sInput = Convert.LongToNegBinary(k1, iInputWidth) + Convert.LongToNegBinary(k2, iInputWidth);
                    string sOutput = Convert.LongToNegBinary(c, iInputWidth * 2 + 1);

                    TruthTable.AddTableEntry(sInput, sOutput);
                }
            }
        }


        public override bool TransformStructureToVerilog()
        {
            base.WriteVerilogLookupTable();

            return true;
        }
    }
}

/*
 * Builds a lookup-table multiplier for two negabinary operands of iInputWidth digits, the same way
 * as the adder. Trial conversion finds the representable range, and every operand pair becomes a
 * row keyed by A's digits then B's. The product is stored in 2*iInputWidth+1 negabinary digits.
 * LowRange and HighRange report that range after GenerateTruthTable runs and read 0 before.
 */
using System;
using RapidHDL;

namespace NegBinary
{
      public class NegBinaryMultiply : TruthTableComponent
      {
         public NodeVector InputANodes, InputBNodes;
         public NodeVector OutputNodes;

         private int iInputWidth;

         private long lLowRange = 0, lHighRange = 0;
         

         public NegBinaryMultiply(Component poParentComponent, string psName, int piInputWidth)
            : base(poParentComponent, psName)
         {
            iInputWidth = piInputWidth;

            GetTruthTable("NegabinaryMultiply", iInputWidth * 2, iInputWidth * 2 + 1);

            InputANodes = CreateNodeVector("InA", iInputWidth, NodeFlowType.Sink);
            InputBNodes = CreateNodeVector("InB", iInputWidth, NodeFlowType.Sink);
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

            // Walks up, then down from there, until conversion throws; 4 digits give the range -10
            // to 5.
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

            // For 4 digits the 256 products span -50 (-10 * 5) to 100 (-10 * -10), inside the
            // 9-digit output range of -170 to 341.
            for (long k1 = lLowRange; k1 <= lHighRange; k1++)
            {
               for (long k2 = lLowRange; k2 <= lHighRange; k2++)
               {
                  c = k1 * k2;

                  string sInput = Convert.LongToNegBinary(k1,iInputWidth) + Convert.LongToNegBinary(k2, iInputWidth);
                  // A product outside the output range makes LongToNegBinary throw, which aborts
                  // generation.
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

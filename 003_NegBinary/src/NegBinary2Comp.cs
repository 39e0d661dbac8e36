/*
 * Builds a lookup-table component that converts a value of iInputWidth digits between negabinary
 * and two's complement, the direction set by a one-bit flag. GenerateTruthTable first finds, by
 * trial conversion, the range each encoding holds at that width. It then walks the union of both
 * ranges and adds one row for each encoding that can represent the value.
 * TransformStructureToVerilog writes that table out as a Verilog lookup.
 */
using System;
using RapidHDL;

namespace NegBinary
{
   class NegBinary2Comp : TruthTableComponent
   {
      public NodeVector I_INPUT;
      public NodeVector I_TO_NEGA;
      public NodeVector O_RESULT;

      private int iInputWidth;
   
      /// <summary>
      /// Inclusive ranges found by GenerateTruthTable; they stay 0 until it runs.
      /// </summary>
      private long lLowRangeNega = 0, lHighRangeNega = 0;
      private long lLowRangeBinary = 0, lHighRangeBinary = 0;

      public NegBinary2Comp(Component poParentComponent, string psName, int piInputWidth)
         : base(poParentComponent, psName)
      {
         iInputWidth = piInputWidth;
     
         // Table input is the value digits plus the direction bit; each result gets two bits more
         // than the input.
         GetTruthTable("NegaBinary2Comp", iInputWidth + 1, iInputWidth + 2);

         I_INPUT = CreateNodeVector("I_INPUT", iInputWidth, NodeFlowType.Sink);
         I_TO_NEGA = CreateNodeVector("I_TO_NEGA", 1, NodeFlowType.Sink);
         O_RESULT = CreateNodeVector("O_RESULT", iInputWidth + 2, NodeFlowType.Source);
      }

      protected override void GenerateTruthTable()
      {
         long lLowRange, lHighRange, lValue, a = 0;
         string bString;
         bool fail = false;

         // Steps up until LongToNegBinary throws, which its round-trip check does once a value
         // needs more digits; with 4 digits (weights 1, -2, 4, -8) this stops at 5.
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
         lHighRangeNega = a;

         fail = false;
         // Continues downward from the high bound; with 4 digits it stops at -2 - 8 = -10.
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
         lLowRangeNega = a;

         a= 0;
         bString = Conversion.SignedLongToBinaryString(a, iInputWidth);

         // Probes the two's complement range the same way, stopping at the first value whose round
         // trip no longer yields itself, so the bound is one step back.
         while (a == Conversion.StringBinaryToSignedLong(bString))
         {
            a++;
            bString = Conversion.SignedLongToBinaryString(a, iInputWidth);

         }

         lHighRangeBinary = a-1;

         a = 0;
         bString = Conversion.SignedLongToBinaryString(a, iInputWidth);

         while (a == Conversion.StringBinaryToSignedLong(bString))
         {
            a--;
            bString = Conversion.SignedLongToBinaryString(a, iInputWidth);

         }

         lLowRangeBinary = a+1;

         // Input patterns with no row map to all-X outputs.
         TruthTable.AddTableEntry("default", new string('X', iInputWidth + 2));

         lLowRange = lLowRangeNega;
         lHighRange = lHighRangeNega;

         if (lLowRange > lLowRangeBinary)
            lLowRange = lLowRangeBinary;

         if (lHighRange < lHighRangeBinary)
            lHighRange = lHighRangeBinary;


         Console.WriteLine("Nega - " + lLowRangeNega + " " + lHighRangeNega);
         Console.WriteLine("Binary - " + lLowRangeBinary + " " + lHighRangeBinary);

         for (lValue = lLowRange; lValue <= lHighRange; lValue++)
         {
            string sInput = "";
            string sOutput = "";

            Console.WriteLine(lValue.ToString()+ " - " + Convert.LongToNegBinary(lValue, iInputWidth + 2)+ " , "+ Conversion.SignedLongToBinaryString(lValue, iInputWidth + 2));
         


            // A value inside both ranges gets two rows, one per direction bit appended last; a
            // value in only one range gets just that row.
            if (lValue >= lLowRangeNega && lValue <= lHighRangeNega)
            {
               sInput = Convert.LongToNegBinary(lValue, iInputWidth) + "0";
               sOutput = Conversion.SignedLongToBinaryString(lValue, iInputWidth + 2);
               TruthTable.AddTableEntry(sInput, sOutput);
            }


            if (lValue >= lLowRangeBinary && lValue <= lHighRangeBinary)
            {
               sInput = Conversion.SignedLongToBinaryString(lValue, iInputWidth) + "1";
               sOutput = Convert.LongToNegBinary(lValue, iInputWidth + 2);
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

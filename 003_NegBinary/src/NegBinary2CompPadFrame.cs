using System;
using RapidHDL;

namespace NegBinary
{
   public class NegBinary2CompPadFrame : PadFrame
   {
      /// <summary>
      /// Input is 8 digits wide; the result is WIDTH+2 = 10 bits wide.
      /// </summary>
      const int WIDTH = 8;
      NegBinary2Comp o2Comp;

      public override bool ConfigureSettings()
      {
         Settings.UseStart = false;
         Settings.BuildHardware = true;
         Settings.RunFromXilinx = true;
         Settings.ClockFrequency = 1;

         Settings.UseSDRAM = false;
         Settings.UseReset = false;

         Settings.BuildRemote = true;
         // Unlike the multiplier frame, no ASIC synthesis is done for this converter.
         Settings.SynthASIC = false;
         Settings.SimulateVerilog = true;
         Settings.ForceBuildHardware = true;

         Settings.BuildServerPath = "desktop:8080";

         // Clock period in nanoseconds for the build.
         Settings.ClockPeriodNs = 7;


         return true;

      }

      /// <summary>
      /// This function is for generating the top level component for the design
      /// </summary>
      /// <param name="TopLevelComponent">Top Level Component</param>
      /// <returns>true if sucessful</returns>
      public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
      {
         o2Comp = new NegBinary2Comp(TopLevelComponent, "converter", WIDTH);

         //Create the input sources with initial values
         SystemInterface.AddSignalSource("I_INPUT", o2Comp.I_INPUT, new string('0', WIDTH));
         SystemInterface.AddSignalSource("I_TO_NEGA", o2Comp.I_TO_NEGA, new string('0', WIDTH));

         AssignPinCLK(39);
         AssignPinGND(40); //bond pad 40 is used for GND
         AssignPinVDD(20);

         // Data starts at pin 1; the one-bit direction select sits on pin 9.
         AssignPinInput("I_INPUT", 1);
         AssignPinInput("I_TO_NEGA", 9);

         return true;
      }


      public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
      {
         // Exposes the converter's result vector as O_RESULT on pins from 21.
         SystemInterface.AddSignalView("O_RESULT", "converter.O_RESULT");

         AssignPinOutput("O_RESULT", 21);

         return true;
      }

      /// <summary>
      /// Function to display outputs on logic analyzer
      /// </summary>
      /// <param name="poScript">Script to add the view to</param>
      /// <param name="piTime">Time of the view</param>
      private void ShowOutputs(HardwareScript poScript, int piTime)
      {
         poScript.SignalView(piTime, "O_RESULT");
      }

      /// <summary>
      /// This function is used to store multiple scripts in one common test bench.  First script is the default script.
      /// </summary>
      public override bool GenerateHardwareScripts()
      {
         HardwareScript script;
         int iTime;  //current time
         // Each test takes four time units: two per conversion direction.
         int iStepWidth = 4;

         script = HardwareScripts.NewScript("test");

         iTime = 1;

         DoTest(script, iTime += iStepWidth, 10);
         DoTest(script, iTime += iStepWidth, -8);
         // Chosen to lie near or past the edges of the 8-digit negabinary and two's-complement
         // ranges.
         DoTest(script, iTime += iStepWidth, -85);
         DoTest(script, iTime += iStepWidth, 85);
         DoTest(script, iTime += iStepWidth, -99);
         DoTest(script, iTime += iStepWidth, 7);
         DoTest(script, iTime += iStepWidth, -7);

         return true;
      }

      /// <summary>
      /// Tests both directions for one value: negabinary in with I_TO_NEGA=0, then two's complement
      /// in with I_TO_NEGA=1.
      /// </summary>
      private void DoTest(HardwareScript poScript, int piTime, long piValue)
      {
         poScript.SignalOut(piTime, "I_INPUT", Convert.LongToNegBinary(piValue, WIDTH));
         poScript.SignalOut(piTime, "I_TO_NEGA", "0");
         // The expected result is checked one step after the inputs change.
         poScript.SignalCheck(piTime + 1, "O_RESULT", RapidHDL.Conversion.SignedLongToBinaryString(piValue, WIDTH + 2));
         poScript.SignalView(piTime + 1, "O_RESULT");

         // The second half starts two steps later so the two checks do not overlap.
         poScript.SignalOut(piTime + 2, "I_INPUT", RapidHDL.Conversion.SignedLongToBinaryString(piValue, WIDTH));
         poScript.SignalOut(piTime + 2, "I_TO_NEGA", "1");
         poScript.SignalCheck(piTime + 3, "O_RESULT", Convert.LongToNegBinary(piValue, WIDTH + 2));
         poScript.SignalView(piTime + 3, "O_RESULT");
      }
   }
}

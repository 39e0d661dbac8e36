using System;
using RapidHDL;

namespace NegBinary
{
    public class NegBinaryPadFrame : PadFrame
   {
      /// <summary>
      /// Operand width in negabinary digits; the output is 2*WIDTH+1 = 9 digits wide.
      /// </summary>
      const int WIDTH = 4;

      NegBinaryMultiply oMultiplier;

      public override bool ConfigureSettings()
      {
         // Drives a build-server run that also synthesises an ASIC and simulates Verilog.
         Settings.UseStart = false;
         Settings.BuildHardware = true;
         Settings.RunFromXilinx = true;
         Settings.ClockFrequency = 1;
         Settings.UseSDRAM = false;
         Settings.UseReset = false;

         Settings.BuildRemote = true;
         Settings.SynthASIC = true;
         Settings.SimulateVerilog = true;
         Settings.ForceBuildHardware = true;

         Settings.BuildServerPath = "desktop:8080";
   

         return true;

      }

      /// <summary>
      /// This function is for generating the top level component for the design
      /// </summary>
      /// <param name="TopLevelComponent">Top Level Component</param>
      /// <returns>true if sucessful</returns>
      public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
      {
         // Created here so LowRange and HighRange are available to the test scripts after table
         // generation.
         oMultiplier = new NegBinaryMultiply(TopLevelComponent, "NegaMult", WIDTH);

         //Create the input sources with initial values
         SystemInterface.AddSignalSource("I_MUL_A", oMultiplier.InputANodes, new string('0', WIDTH));
         SystemInterface.AddSignalSource("I_MUL_B", oMultiplier.InputBNodes, new string('0', WIDTH));

         AssignPinCLK(39);
         AssignPinGND(40); //bond pad 40 is used for GND
         AssignPinVDD(20);

         // Each operand is placed on pins starting at the given pad number.
         AssignPinInput("I_MUL_A", 10);
         AssignPinInput("I_MUL_B", 14);

         return true;
      }


      public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
      {
         // Views the multiplier's Out vector under the pad name O_MUL.
         SystemInterface.AddSignalView("O_MUL", "NegaMult.Out");

         AssignPinOutput("O_MUL", 21);

         return true;
      }

      /// <summary>
      /// Function to display outputs on logic analyzer
      /// </summary>
      /// <param name="poScript">Script to add the view to</param>
      /// <param name="piTime">Time of the view</param>
      private void ShowOutputs(HardwareScript poScript, int piTime)
      {
         poScript.SignalView(piTime, "O_MUL");
      }

      /// <summary>
      /// Drives both operands at piTime and expects the negabinary product one step later.
      /// </summary>
      private void DoTest(HardwareScript poScript, int piTime, long piA, long piB)
      {
         poScript.SignalOut(piTime, "I_MUL_A", Convert.LongToNegBinary(piA, WIDTH));
         poScript.SignalOut(piTime, "I_MUL_B", Convert.LongToNegBinary(piB, WIDTH));
         poScript.SignalCheck(piTime + 1, "O_MUL", Convert.LongToNegBinary(piA * piB, WIDTH * 2 + 1));
      }


      /// <summary>
      /// This function is used to store multiple scripts in one common test bench.  First script is the default script.
      /// </summary>
      public override bool GenerateHardwareScripts()
      {
         HardwareScript script;
         int iTime;  //current time
         // Two time units per test: one to set inputs, one to check output.
         int iStepWidth = 2;


         script = HardwareScripts.NewScript("test");

         // With steps of 2, the first test runs at time 3, the next at 5, and so on.
         iTime = 1;

         DoTest(script, iTime += iStepWidth, 5, -7);
         // Tests all four corners of the operand range, where products are largest.
         DoTest(script, iTime += iStepWidth, oMultiplier.LowRange, oMultiplier.LowRange);
         DoTest(script, iTime += iStepWidth, oMultiplier.HighRange, oMultiplier.LowRange);
         DoTest(script, iTime += iStepWidth, oMultiplier.LowRange, oMultiplier.HighRange);
         DoTest(script, iTime += iStepWidth, oMultiplier.HighRange, oMultiplier.HighRange);
         DoTest(script, iTime += iStepWidth, oMultiplier.HighRange, -7);
         DoTest(script, iTime += iStepWidth, oMultiplier.LowRange, 2);
         DoTest(script, iTime += iStepWidth, oMultiplier.HighRange, -3);  
         DoTest(script, iTime += iStepWidth, 0, -3);  

         return true;
      }

   }
}

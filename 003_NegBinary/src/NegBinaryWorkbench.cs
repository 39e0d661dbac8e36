using System;
using RapidHDL;

namespace NegBinary
{
   /// <summary>
   /// Offers both pad frames in the selection form; each runs with its own settings.
   /// </summary>
   public class NegBinaryWorkbench : MasterWorkbench
   {
      public override void ConfigureSettings()
      {
         UseMasterSettings = false;
      }

      public override bool BuildRapidHardwares()
      {
         RegisterRapidHardware("multiplier", new NegBinaryPadFrame());
         RegisterRapidHardware("converter", new NegBinary2CompPadFrame());
         return true;
      }

      [STAThread]
      static void Main()
      {
         new NegBinaryWorkbench().ShowWorkbench();
      }
   }
}

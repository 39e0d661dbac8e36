/*
 * Passes a parent component and name to the ASIC base and adds nothing.
 */
using RapidHDL;

namespace NegBinary
{
   class ASICCore : ASIC
   {
      public ASICCore(Component poParentComponent, string psName)
         : base(poParentComponent, psName)
      {
      }
   }
}

/*
 * An internal class with only an empty constructor and no state.
 */
using RapidHDL;

namespace NegBinary
{
   internal class TopLevelHardware
   {
        public TopLevelHardware()
        {
        }

   }
}

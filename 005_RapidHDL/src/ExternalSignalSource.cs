/*
 * A register component, clocked by the given clock, built with both trailing base flags set true.
 */
namespace RapidHDL
{
    class ExternalSignalSource : RegisterComponent
    {
        public ExternalSignalSource(Component poParentComponent, string psName,
            ClockComponent poClockIn, int piInputWidth)
            : base(poParentComponent, psName, poClockIn, piInputWidth, true, true)
        { }
    }

}

namespace RapidHDL
{
    /// <summary>
    /// The design's main clock, a child of the top level component. Its frequency is the
    /// simulation clock's, so one simulation step is one clock cycle.
    /// </summary>
    public class MainClock : ClockComponent
    {
        public MainClock(RapidHardware poRapidHardware)
            : base(poRapidHardware.Structure.TopLevelComponent, "main_clock")
        {
        }

        public int Frequency
        {
            get { return RapidHardware.Simulation.Clock.Frequency; }
            set { RapidHardware.Simulation.Clock.Frequency = value; }
        }
    }
}

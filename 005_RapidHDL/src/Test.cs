namespace RapidHDL
{
	/// <summary>
	/// Builds a 4-bit up counter on a 10 MHz main clock and traces it on the way to Verilog.
	/// </summary>
	public class Test
	{
		private RapidHardware oRapidHardware;
		private UpCounter oUpCounter;

		// ==== THIS CODE IS FOR INTERNAL HARDWARE TESTING
		public Test()
		{
			// Initialize the hardware structure
			oRapidHardware = new RapidHardware();

			//Create the main clock starting out at 10 Mhz;
			oRapidHardware.Structure.TopLevelComponent.AddMainClock(10);
			oRapidHardware.Structure.TopLevelComponent.AddMainReset();

			// The counter runs on the main clock; the numeric arguments are passed to UpCounter as
			// they stand.
			oUpCounter = new UpCounter(oRapidHardware.Structure.TopLevelComponent, "counter",
				oRapidHardware.Structure.TopLevelComponent.MainClock, 4, true, true, 0, 10, 1);

			oRapidHardware.SystemInterface.AddSignalSource("enable", oUpCounter.EnableIn, 0);
			// The counter reset is wired to the main reset rather than exposed as a signal source.
			oUpCounter.ResetIn.Connection = oRapidHardware.Structure.TopLevelComponent.MainReset;

			//Create the external IO
			oRapidHardware.Structure.GenerateStructure();

			//Create the signalviews that we will need here:
			oRapidHardware.SystemInterface.AddSignalView("counter.reset_to.and0.Out");
			oRapidHardware.SystemInterface.AddSignalView("counter.adder.InA");
			oRapidHardware.SystemInterface.AddSignalView("counter.adder.InB");
			oRapidHardware.SystemInterface.AddSignalView("counter.adder.Out");
			// Input and output views both map to CountOut under different names.
			oRapidHardware.SystemInterface.AddSignalView("counter.count_reg.InputNodes", oUpCounter.CountOut);
			oRapidHardware.SystemInterface.AddSignalView("counter.count_reg.OutputNodes", oUpCounter.CountOut);
		}	 

		public void DoIt()
		{

			// Create internal testing traces

			//this is an internal component
			oRapidHardware.Simulation.SetComponentTrace("counter.adder", "output");

			//this is an external component
			oRapidHardware.Simulation.SetComponentTrace("counter.count_by", "output");

			//this is an internal register
			oRapidHardware.Simulation.SetComponentTrace("counter.count_reg", "output");

			// this is a bit vector from a fundamental component
			oRapidHardware.Simulation.SetNodeVectorTrace("counter.adder.Out", "stabilize");

			// Traces are set before the Verilog transform so they are in place when the structure
			// is written out.
			oRapidHardware.Structure.TransformStructure(StructureTransformType.Verilog);
		}
	}
}

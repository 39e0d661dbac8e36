using RapidHDL;
using RapidHDL.Fabric;

namespace RapidHDL
{
	public class TestLogicBlock : RapidHardware
	{
		LogicBlock oLogicBlock;


		/// <summary>
		/// Returning true lets the build go ahead with these settings.
		/// </summary>
		public override bool ConfigureSettings()
		{
			Settings.UseStart = false;
			Settings.BuildHardware = true;	
			Settings.ForceBuildHardware = false;
			Settings.RunFromXilinx = true;
			Settings.ClockFrequency = 1;
			Settings.UseSDRAM = true;
			Settings.BuildRemote = false;

			return true;
		}


		/// <summary>
		/// Generate the structure for the hardware design.
		/// </summary>
		public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
		{
			// The test bus write line is tied to constant 0, since this design never drives it.
			TopLevelComponent.TestBusWrite.Join(0);

			// Each assignment replaces the previous block; only the last expression's block stays
			// referenced, the first two just exercise the expression parser.
			oLogicBlock = new LogicBlock("test", "!A<5>[2:3]");
			oLogicBlock = new LogicBlock("test", "A<5> | !A<3>");
			oLogicBlock = new LogicBlock("test", "(C | !A<5>) | (A & B)");

			return true;
		}


		/// <summary>
		/// Configure Various Signals for Viewing
		/// </summary>
		public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
		{
			return true;
		}


		/// <summary>
		/// Generate the verilog needed for various system events
		/// </summary>
		public override bool GenerateHardwareScripts()
		{
			HardwareScript oHardwareScript;

			// Creates an empty script named "test"; no steps are added.
			oHardwareScript = HardwareScripts.NewScript("test");

			return true;
		}
	}
}

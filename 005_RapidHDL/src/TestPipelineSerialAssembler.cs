/*
 * Test design for a PipelineSerialAssembler. The overrides set build settings and create the
 * assembler on the main clock and reset. They expose its data, data-ready and stall inputs as
 * sources, then add views for its outputs and state-machine states. The views read oAssembler, so
 * ConfigureSignalViews must follow GenerateStructure. GenerateHardwareScripts writes one script
 * that feeds data words with a stall held over three clock times.
 */
namespace RapidHDL
{
	public class TestPipelineSerialAssembler : RapidHardware
	{
		private PipelineSerialAssembler oAssembler;

		public override bool ConfigureSettings ()
		{
			//runtime parameters for generating a hardware structure
			this.Settings.UseStart = false; 
			this.Settings.BuildHardware = true;
			this.Settings.ForceBuildHardware = false;
			this.Settings.RunFromXilinx = true;
			this.Settings.ClockFrequency = 10;
			this.Settings.UseSDRAM = true;
			this.Settings.BuildRemote = false;

			return true;
		}

		public override bool GenerateStructure (TopLevelComponent TopLevelComponent)
		{
			// Ties the top-level test bus write to constant 0.
			TopLevelComponent.TestBusWrite.Join(0);

			oAssembler = new PipelineSerialAssembler(TopLevelComponent, "assembler", TopLevelComponent.MainClock, TopLevelComponent.MainReset,
				4, 2, 2, 4);

			// These source names must match the strings that SetInputs drives.
			this.SystemInterface.AddSignalSource("data_i", oAssembler.InputBus.Data, 0);
			this.SystemInterface.AddSignalSource("data_ready_i", oAssembler.InputBus.DataReady, 0);
			this.SystemInterface.AddSignalSource("stall_i", oAssembler.OutputBus.Stall, 0);

			return true;
		}

		public override bool ConfigureSignalViews (TopLevelComponent TopLevelComponent)
		{
			//system signals
			this.SystemInterface.AddSignalView("data_o", oAssembler.OutputBus.Data);
			this.SystemInterface.AddSignalView("data_ready_o", oAssembler.OutputBus.DataReady);
			this.SystemInterface.AddSignalView("stall_o", oAssembler.InputBus.Stall);

			// Each state name is looked up in the assembler's state machine and has to exist
			// there.
			this.SystemInterface.AddSignalView("state_reset", oAssembler.oStateMachine.GetState("state_reset").StateCurrentNodes);
			this.SystemInterface.AddSignalView("state_0", oAssembler.oStateMachine.GetState("state_0").StateCurrentNodes);
			this.SystemInterface.AddSignalView("state_1", oAssembler.oStateMachine.GetState("state_1").StateCurrentNodes);
			this.SystemInterface.AddSignalView("state_2", oAssembler.oStateMachine.GetState("state_2").StateCurrentNodes);
			this.SystemInterface.AddSignalView("state_final", oAssembler.oStateMachine.GetState("state_final").StateCurrentNodes);
			this.SystemInterface.AddSignalView("state_stall", oAssembler.oStateMachine.GetState("state_stall").StateCurrentNodes);
			this.SystemInterface.AddSignalView("state_stall_final", oAssembler.oStateMachine.GetState("state_stall_final").StateCurrentNodes);

			return true;
		}

		private void ViewOutputs(HardwareScript poScript, int piTime)
		{
			poScript.Echo(piTime, "*****");
			poScript.SignalView(piTime, "data_o");
			poScript.SignalView(piTime, "data_ready_o");
			poScript.SignalView(piTime, "stall_o");
			poScript.Echo(piTime, "-----");
			poScript.SignalView(piTime, "state_reset");
			poScript.SignalView(piTime, "state_0");
			poScript.SignalView(piTime, "state_1");
			poScript.SignalView(piTime, "state_2");
			poScript.SignalView(piTime, "state_stall");
			poScript.SignalView(piTime, "state_stall_final");
			poScript.SignalView(piTime, "state_final");
			poScript.Echo(piTime, "=====");
		}

		/// <summary>
		/// Drives all three inputs at piTime, with data as unsigned and the flags in the default
		/// format, then prints the outputs and states at that same time.
		/// </summary>
		private void SetInputs(HardwareScript poScript, int piTime, int piData, int piDataReady, int piStall)
		{
			poScript.SignalOut(piTime, "data_i", piData.ToString(), SignalFormat.Unsigned);
			poScript.SignalOut(piTime, "data_ready_i", piDataReady.ToString());
			poScript.SignalOut(piTime, "stall_i", piStall.ToString());

			ViewOutputs(poScript, piTime);
		}

		/// <summary>
		/// Feeds five words on consecutive clock times starting at piTime, with data ready high and
		/// stall low.
		/// </summary>
		public void TestSequence(HardwareScript poScript, int piTime, int piA, int piB, int piC, int piD, int piE)
		{
			int iTime = piTime;
			SetInputs(poScript, iTime++, piA, 1, 0);
			SetInputs(poScript, iTime++, piB, 1, 0);
			SetInputs(poScript, iTime++, piC, 1, 0);
			SetInputs(poScript, iTime++, piD, 1, 0);
			SetInputs(poScript, iTime++, piE, 1, 0);
		}

		public override bool GenerateHardwareScripts()
		{
			HardwareScript oHardwareScript;

			oHardwareScript = HardwareScripts.NewScript("test");
			oHardwareScript.NoReset = false;

			oHardwareScript.Echo(40, "Second Stall Test");
			// Times 41-44 feed 8, 1, 7 and 8 with data ready high. Times 45-47 feed 14, 1 and 7
			// with stall high, and time 48 feeds 8 with stall low again.
			SetInputs(oHardwareScript, 41, 8, 1, 0);
			SetInputs(oHardwareScript, 42, 1, 1, 0);
			SetInputs(oHardwareScript, 43, 7, 1, 0);
			SetInputs(oHardwareScript, 44, 8, 1, 0);
			SetInputs(oHardwareScript, 45, 14, 1, 1);
			SetInputs(oHardwareScript, 46, 1, 1, 1);
			SetInputs(oHardwareScript, 47, 7, 1, 1);
			SetInputs(oHardwareScript, 48, 8, 1, 0);

			return true;			
		}

	}
}

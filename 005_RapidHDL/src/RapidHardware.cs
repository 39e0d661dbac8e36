/*
 * Base class for a hardware design: the constructor builds the shared services, and
 * StartRapidHardware runs them in a fixed order. That order is settings, structure, signal views,
 * scripts, component tests, the external interface, optional Verilog or synthesis work, and
 * finally the FPGA or a simulation connection. Subclasses supply the design by overriding the
 * virtual hooks and by handling events. Any failing step stops the start by returning false, and
 * most steps also add a transcript line.
 */
using System;
using System.Windows.Forms;

namespace RapidHDL
{
	public class RapidHardware
	{
		public Settings Settings;
		public Simulation Simulation;
		public Structure Structure;
		public InternalLog InternalLog;
		public SystemInterface SystemInterface;
		public FPGAInterface FPGAInterface;
		public Transcript Transcript;
		public HardwareScripts HardwareScripts;
		public DisplayManager DisplayManager;

	    /// <summary>
	    /// Subscribers return false to signal failure, and DoEvent and SubmitHardwareEvent pass
	    /// that result back to their callers.
	    /// </summary>
	    public delegate bool RapidHardwareEventDelegate(RapidHardware poRapidHardware, RapidHardwareEventTypes pEventType, object oParam1, object oParam2);

		public event RapidHardwareEventDelegate RapidHardwareEvent;

		public RapidHardware()
		{
			DisplayManager = new DisplayManager();
			Settings = new Settings();
			InternalLog = new InternalLog();
			Simulation = new Simulation(this);
			Structure = new Structure(this);
			SystemInterface = new SystemInterface(this);
			FPGAInterface = new FPGAInterface();
			Transcript = new Transcript();
			HardwareScripts = new HardwareScripts(this);
		}

        /// <summary>
        /// ReplaceSettings sets this flag; while it is true, StartRapidHardware skips the
        /// ConfigureSettings hook and keeps the copied settings.
        /// </summary>
        bool bSettingsReplaced = false;
		public bool StartRapidHardware()
		{

			Transcript.AddTranscript("Starting Rapid Hardware");
			if (!bSettingsReplaced)
			{
				if (!ConfigureSettings())
				{
					Transcript.AddTranscript("Error in Configure Settings");                   
					return false;
				}
			}
			Settings.Normalize();
			Structure.ExternalInterface.IntitializeExternalSignalInterface(
                14, 13, 13, 16); 
			// With RunFromXilinx set, the FPGAInterface made in the constructor is replaced. An
			// empty RemoteFPGAServer gives a local PicoInterface; otherwise both the interface and
			// the shared IOInterface.RemotePicoIO are remote versions aimed at that server.
			if (Settings.RunFromXilinx)
			{
				if (Settings.RemoteFPGAServer == "")
					FPGAInterface = new PicoInterface();
				else
				{
					FPGAInterface = new PicoInterfaceRemote(Settings.RemoteFPGAServer);
					IOInterface.RemotePicoIO = new PicoIOSvc(Settings.RemoteFPGAServer);
				}
			}
			// These optional parts are added to the top-level component before the
			// GenerateStructure hook and Structure.GenerateStructure run, so they are present when
			// the design is built.
			if (Settings.UseClock)
				Structure.TopLevelComponent.AddMainClock(Settings.ClockFrequency);
			if (Settings.UseReset)
				Structure.TopLevelComponent.AddMainReset();
			if (Settings.UseSDRAM)
				Structure.TopLevelComponent.AddSDRAMInterface();
            if (Settings.UseFIFO)
                Structure.TopLevelComponent.AddFIFOInterface();
            if (Settings.UseTestBus)
                Structure.TopLevelComponent.AddTestBus();
            if (!GenerateStructure(Structure.TopLevelComponent))
            {
                Transcript.AddTranscript("Error in RapidHardware.GenerateStructure");
                return false;
            }

			if (!Structure.GenerateStructure())
			{
				Transcript.AddTranscript("Error in GenerateStructure");
				return false;
			}
            if (!ConfigureSignalViews(Structure.TopLevelComponent))
            {
                Transcript.AddTranscript("Error in ConfigureExternalSignals");                   
                return false;
            }
            if (!DoEvent(RapidHardwareEventTypes.ConfigureSignalViews))
                return false;

			if (!GenerateHardwareScripts())
			{
				Transcript.AddTranscript("Error Generating Scripts");
				return false;
			}

			// TestComponents returns an empty string on success; any other text is logged and
			// stops the start.
			String sTestResult = Simulation.TestComponents();  
			if (sTestResult != "")
			{
				Transcript.AddTranscript(sTestResult);                
				return false;
			}

			if (!DoEvent(RapidHardwareEventTypes.AfterTest))                
				return false;

			if (!Structure.GenerateExternalInterface())
				return false;
			
			// Verilog source is built for FPGA runs or for Verilog simulation unless
			// SkipVerilogGeneration is set, and the simulation runs only after a successful build.
			if ((Settings.RunFromXilinx) || (Settings.SimulateVerilog))
			{
				if (!Settings.SkipVerilogGeneration)
				{
					if (!Structure.BuildHardwareSource()) 
						return false;
					if (Settings.SimulateVerilog)
						if(!Structure.SimulateHardwareSource())
							return false;
				}
			}

			if (Settings.SynthASIC)
			{
				if (!Structure.SynthesizeHardware())
					return false;
				if (Settings.SimulateVerilog)
					if (!Structure.SimulateSynthesisSource())
						return false;
			}

            if (Settings.RunFromXilinx)
            {
                if (!Settings.SkipVerilogGeneration)
                {
                    if (Settings.BuildHardware)
                    {
                        // The hardware build runs only when it is forced or when Structure reports
                        // a changed file, so an unchanged design is not rebuilt.
                        if (Settings.ForceBuildHardware || Structure.FileChanged)
                        {
                            if (!Structure.BuildHardware(true))
                                return false;
                        }
                    }
                }
                // LoadRAM is called before FPGAInterface.Start, and Start's result text goes to
                // the transcript whatever it says. Without RunFromXilinx, the external interface
                // is connected to the simulation instead.
                LoadRAM();
                sTestResult =  FPGAInterface.Start();
                Transcript.AddTranscript(sTestResult);
            }
            else
                Structure.ExternalInterface.ConnectSimulation();

            if (!DoEvent(RapidHardwareEventTypes.HardwareStarted))
                return false;
  
			return true;

		}

		public virtual bool EventHandler(RapidHardwareEventTypes pEventType, object oParam1, object oParam2)
		{
			return true;
		}

        /// <summary>
        /// Calls the overridable EventHandler first and then the subscribers. A false from either
        /// logs the event and fails; having no subscribers counts as success.
        /// </summary>
        bool DoEvent(RapidHardwareEventTypes peType)
        {
            if (!EventHandler(peType, null, null))
            {
                Transcript.AddTranscript("Error in event " + peType.ToString());
                return false;
            }

            if (RapidHardwareEvent == null)
                return true;
            if (!RapidHardwareEvent(this, peType, null, null))
            {
                Transcript.AddTranscript("Error in event " + peType.ToString());
                return false;
            }
            return true;
        }

		/// <summary>
		/// Unlike DoEvent, this reaches only the subscribers, never the EventHandler override, and
		/// logs nothing; with no subscribers it returns true.
		/// </summary>
		public bool SubmitHardwareEvent(RapidHardwareEventTypes peType, object poArg1, object poArg2)
		{
			if (RapidHardwareEvent== null)
				return true;

			return RapidHardwareEvent(this, peType, poArg1, poArg2);
		}

		public virtual bool ConfigureSettings()
		{ return true;}

		public virtual bool GenerateStructure(TopLevelComponent TopLevelComponent)
		{ return true;}

		public virtual bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
		{ return true;}

		/// <summary>
		/// This function configures the scripts
		/// for the hardware simulation.
		/// </summary>
		public virtual bool GenerateHardwareScripts()
		{ return true;}
		
		/// <summary>
		/// With pbNewThread true, Application.Run runs a message loop on the calling thread and
		/// returns only when the form closes; otherwise Show returns at once.
		/// </summary>
		public void LaunchGUI(bool pbNewThread)
		{
            FSignals form = new FSignals();
			form.Initialize(this);
			if (pbNewThread)
			{
				Application.Run(form);
			}
			else
			{
				form.Show();
			}
		}

		/// <summary>
		/// This function replaces the default szettings object
		/// with a ne one.  The new object must be replaced before
		/// the program is started. If the function is invoked
		/// after RapidHardware starts, the user should use 
		/// CopySetting
		/// </summary>
		public void ReplaceSettings(Settings poSettings)
		{
            // Setting the flag makes StartRapidHardware skip ConfigureSettings. The values are
            // copied into the existing Settings object rather than replacing the reference, so
            // code holding that object sees them.
            bSettingsReplaced = true;
            if (Settings== null)
                Settings = new Settings();
			Settings.CopySettings(poSettings);
			Settings.Normalize();
		}

		public virtual MicroTraceData GetMicroTraceData()
		{
            MicroTraceData oData= new MicroTraceData();
            oData.IsValid = false;
            return oData;
		}

		public virtual UCTestInterface GetTestInterface()
		{
            return null;
		}

        public virtual void LoadRAM()
        {
        }
        
        public virtual string GetActionCaption(int piActionCode)
        {
            return "";
        }

        public virtual void DoAction(int piActionCode)
        {

        }


	}
}

/*
 * Concrete workbench that fills the shared Settings for running on the FPGA and registers three
 * designs: "counter", "state_machine", and TestMicroCore as "default".
 */
namespace RapidHDL
{
    public class Workbench : MasterWorkbench
    {
        override public void ConfigureSettings()
        {
            this.Settings.SkipVerilogGeneration = false;
            this.Settings.UseStart = false;
            this.Settings.BuildHardware = true;
            this.Settings.ForceBuildHardware = false;
            this.Settings.RunFromXilinx = true;
            this.Settings.ClockFrequency = 1; //hertz
            this.Settings.UseSDRAM = true;
            this.Settings.UseTestBus = true;
            this.Settings.BuildRemote = false;
            this.Settings.DisableCheckWellFormed = true;
            this.Settings.BuildServerPath = "buildserver.example:8080";
            // With UseMasterSettings on, ShowHardware pushes these settings into whichever design
            // is shown.
            UseMasterSettings = true;
        }

        override public RapidHardware BuildRapidHardware()
        {
            return new TestMicroCore();
        }

        
        /// <summary>
        /// These two names plus "default" make three entries, so ShowWorkbench goes straight to
        /// "default" without showing the selection form.
        /// </summary>
        override public bool BuildRapidHardwares()
        {
            TestCounter loTestCounter = new TestCounter();
            this.RegisterRapidHardware("counter", loTestCounter);

            DemoStateMachine loDemoStateMachine = new DemoStateMachine();
            this.RegisterRapidHardware("state_machine", loDemoStateMachine);
        
            return (true);
        }
    }

}

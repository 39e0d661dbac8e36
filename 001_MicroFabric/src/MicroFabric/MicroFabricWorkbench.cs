/*
 * Main opens the workbench through ShowWorkbench; the two overrides turn off the master settings
 * and hand it a new ToplevelHardware as the hardware to run.
 */
using System;
using RapidHDL;

namespace MicroFabric
{
    /// <summary>
    /// Starts ToplevelHardware with its own settings.
    /// </summary>
    public class MicroFabricWorkbench : MasterWorkbench
    {
        override public void ConfigureSettings()
        {
            UseMasterSettings = false;
        }

        override public RapidHardware BuildRapidHardware()
        {
            return new ToplevelHardware();
        }

        [STAThread]
        static void Main()
        {
            new MicroFabricWorkbench().ShowWorkbench();
        }
    }
}

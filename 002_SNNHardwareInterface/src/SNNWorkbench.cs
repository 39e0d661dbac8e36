/*
 * Workbench entry point: Main shows the window, and the workbench builds an SNNHardware as its
 * hardware, with master settings turned off.
 */
using System;
using RapidHDL;

namespace SNNHardwareInterface
{
    /// <summary>
    /// Starts the SNN design with its own settings.
    /// </summary>
    public class SNNWorkbench : MasterWorkbench
    {
        public override void ConfigureSettings()
        {
            UseMasterSettings = false;
        }

        public override RapidHardware BuildRapidHardware()
        {
            return new SNNHardware();
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the thread that shows the window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            new SNNWorkbench().ShowWorkbench();
        }
    }
}

using System;
using System.Xml.Serialization;
using System.Windows.Forms;


namespace RapidHDL
{
    /// <summary>
    /// Starts the application by opening the workbench window.
    /// </summary>
    class StartUp
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Workbench oWorkbench = new Workbench();
            oWorkbench.ShowWorkbench();
        }
    }
}

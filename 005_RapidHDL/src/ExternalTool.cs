/*
 * Starts an external executable as a separate process, in the stored working directory, and
 * returns without waiting for it to finish. The executable's path is formed by joining an
 * execution directory and a file name.
 */
using System;
using System.Collections;

namespace RapidHDL
{
    public class ExternalTool
    {
        private Hashtable oParameters;

        private string sExecutionDirectory;
        private string sWorkingDirectory;
        private string sExecutable;
        private string sCommandLine;

        public ExternalTool()
        {
            oParameters = new Hashtable();

            sExecutionDirectory = "";
            sWorkingDirectory = "";
            sExecutable = "";
        }

        string BuildCommandLine()
        {
            // Stores the trailing backslash back into the field, so repeated calls don't add
            // another; an empty directory becomes a lone backslash.
            if (!sExecutionDirectory.EndsWith("\\")) sExecutionDirectory += "\\";

            sCommandLine = sExecutionDirectory + sExecutable;

            return sCommandLine;
        }

        public void Execute()
        {

            System.Diagnostics.Process oProcess = new System.Diagnostics.Process();

            oProcess.StartInfo.UseShellExecute = false;
            oProcess.StartInfo.RedirectStandardOutput = false;
            oProcess.StartInfo.WorkingDirectory = sWorkingDirectory;
            oProcess.StartInfo.CreateNoWindow = false;
            oProcess.EnableRaisingEvents = false;
            oProcess.StartInfo.FileName = BuildCommandLine();

            oProcess.Start();
            // Dispose releases only this Process object; the started program keeps running.
            oProcess.Dispose();

        }


    }
}

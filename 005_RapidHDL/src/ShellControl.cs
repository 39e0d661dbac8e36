/*
 * Static helpers that count, kill and launch operating-system processes. CheckForProcess combines
 * them: it counts processes matching a name, kills every match if more than one is running, waits,
 * counts again, and starts the executable if none remain. Names are compared after trimming and
 * upper-casing, through ProcessName, which swaps in an error string when a process's name cannot
 * be read. The StartExe overloads share one rule for executable names: on non-Unix systems ".EXE"
 * is appended unless the path already ends in .EXE or .COM, and on Unix the path goes through
 * TextFile.OSPath.
 */
using System;
using System.Diagnostics;

namespace RapidHDL
{
    static class ShellControl
    {
		public static	void	CheckForProcess(string pProcessName, string pProcessExePath, string pStartupFolder)
		{
			//
			//	Ensures 0 or 1 of the specified process are running
			//

			Int32	iCount	=	GetProcessCount(pProcessName);
			
			// With exactly one match, nothing is killed or started. With more than one, every
			// match is killed, not just the extras, so a new instance is started if the recount
			// finds none.
			if (iCount	> 1)
			{
				//
				//	Too many
				//

				KillAllProcesses(pProcessName);

				iCount	=	GetProcessCount(pProcessName);

				// The 10000 ms pause gives the killed processes time to exit, because Kill does
				// not wait. The recount after it decides whether StartExe runs.
				System.Threading.Thread.Sleep(10000);

				iCount	=	GetProcessCount(pProcessName);
			}
			
			//
			//			Start new			
			//
			if (iCount == 0)
			{
				StartExe(pProcessExePath, pStartupFolder);
			}
			
			
		}


		/// <summary>
		/// This scans every process on the machine. Matching ignores case and surrounding spaces,
		/// so " notepad" matches "NOTEPAD". The count is also written to the console.
		/// </summary>
		public static	Int32	GetProcessCount(string	pProcessName)
		{

			Process[]	procList;

			procList = Process.GetProcesses();

			Int32	iCount	=	0;

			foreach (Process	oProcess in procList)
			{
				if (ProcessName(oProcess).Trim().ToUpper() == pProcessName.Trim().ToUpper())
				{
					iCount	=	iCount	+	1;
				}
			}
			
			Console.WriteLine("Count " + pProcessName + " "  + iCount.ToString());
			
			return	iCount;

		}



        public static Int32 KillAllProcesses(string pProcessName)
        {

			Process[]		Procs;
			
            Procs = Process.GetProcesses();

			Console.WriteLine("killing processes " + pProcessName);
			
			
            Int32	iCount	=	0;
			
            foreach (Process oProcess in Procs)
            {

				if (ProcessName(oProcess).Trim().ToUpper() == pProcessName.Trim().ToUpper())
				{
		            //
		            //	Debug
					//
		            Console.WriteLine("Killing " + oProcess.ProcessName);
					
		            oProcess.Kill();

				}


				
            }
			
			return	iCount;

        }


		
		/// <summary>
		/// This starts the process without arguments and returns at once, without waiting or
		/// capturing output.
		/// </summary>
		public static	void	StartExe(string	pProcessExePath,	string	pStartupFolder)
		{

			System.Diagnostics.Process	oProc			=	new System.Diagnostics.Process();

			if (!Utility.IsUnix())
			{
				// The check ignores case: "tool" becomes "tool.EXE", while "Tool.com" is used as
				// given.
				if (!pProcessExePath.Trim().ToUpper().EndsWith(".EXE") && !pProcessExePath.Trim().ToUpper().EndsWith(".COM"))
				{
					oProc.StartInfo.FileName		=	pProcessExePath + ".EXE";
						
				}
				else
				{
					oProc.StartInfo.FileName		=	pProcessExePath;
				}
			}
			else
			{
				oProc.StartInfo.FileName		=	TextFile.OSPath(pProcessExePath);
			}

		    // Unlike the four-argument overload, the folder goes through OSPath on both platforms
		    // here.
		    oProc.StartInfo.WorkingDirectory=	TextFile.OSPath(pStartupFolder);
		    oProc.Start(); 

		}

        /// <summary>
        /// Reading ProcessName throws for a process that has already exited. In that case the
        /// caller gets "ERROR " plus the StartInfo file name, so the comparison goes on instead of
        /// failing.
        /// </summary>
        public static string ProcessName(Process oProcess)
        {

            try
            {
                return oProcess.ProcessName;
            }
            catch 
            {
                return "ERROR " + oProcess.StartInfo.FileName ;
            }

        }

        /// <summary>
        /// Runs the process without redirected output, so the result is always an empty string.
        /// </summary>
        public static string StartExe(string pProcessExePath, String pStartupFolder, String lineSwitch)
        {
            return StartExe(pProcessExePath, pStartupFolder, lineSwitch, false);
        }

        public static string StartExe(string pProcessExePath, String pStartupFolder, String lineSwitch, bool pbRedirectOutput)
        {

            Process oProc = new System.Diagnostics.Process();

            if (!Utility.IsUnix())
            {

                if (!pProcessExePath.Trim().ToUpper().EndsWith(".EXE") && !pProcessExePath.Trim().ToUpper().EndsWith(".COM"))
                {
                    oProc.StartInfo.FileName = pProcessExePath + ".EXE";

                }
                else
                {
                    oProc.StartInfo.FileName = pProcessExePath;
                }

            }
            else
            {

                oProc.StartInfo.FileName = TextFile.OSPath(pProcessExePath);

            }

            if (pbRedirectOutput)
            {
                oProc.StartInfo.RedirectStandardError = true;
                oProc.StartInfo.RedirectStandardOutput = true;
                // .NET requires UseShellExecute to be false before standard output and error can
                // be redirected.
                oProc.StartInfo.UseShellExecute = false;
            }

            // Only on Unix does this wait for the process to finish (with redirected output, by
            // reading its output to the end below). On Windows it returns right after starting.
            if (Utility.IsUnix())
            {
                oProc.StartInfo.WorkingDirectory = TextFile.OSPath(pStartupFolder);
                oProc.StartInfo.Arguments = lineSwitch;
                oProc.Start();
                // When output is redirected, the process is not waited on here. The ReadToEnd
                // below blocks until the process closes its output instead.
                if (!pbRedirectOutput) oProc.WaitForExit();
            }
            else
            {
                oProc.StartInfo.WorkingDirectory = pStartupFolder;
                oProc.StartInfo.Arguments = lineSwitch;
                oProc.Start();
            }

            if (pbRedirectOutput)
            {
                // Returns standard output followed by standard error, read together so that
                // neither pipe fills while the other is read.
                System.Threading.Tasks.Task<string> oError = oProc.StandardError.ReadToEndAsync();
                return oProc.StandardOutput.ReadToEnd() + oError.Result;
            }
            else
            {
                return "";
            }

        }	
	
	
	
	}
}

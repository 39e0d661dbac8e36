/*
 * Starts external programs and counts or kills running processes by name, comparing names trimmed
 * and upper-cased. On Windows the StartExe overloads append ".EXE" to a path that ends in neither
 * .EXE nor .COM, and Utility.IsUnix picks the branch. Only the Unix branch of the four-argument
 * StartExe waits for exit, and only without redirection; callers on Windows poll GetProcessCount
 * instead. CheckForProcess combines counting, killing and starting so that a single instance of a
 * program is left running.
 */
using System;
using System.Diagnostics;

namespace RapidHDL
	{
	/// <summary>
	/// Functions to start programs and monitor status.
	/// </summary>
	internal static class ShellControl
		{
		//*************************************************************
		public static void CheckForProcess(string pProcessName, string pProcessExePath, string pStartupFolder)
			{
			int count=GetProcessCount(pProcessName);
			// Duplicates are not trimmed to one. Every matching process is killed, and after a 10
			// s pause the recount decides whether a fresh one is started. A single running
			// instance is left alone.
			if (count>1)
				{
				KillAllProcesses(pProcessName);
				count=GetProcessCount(pProcessName);
				System.Threading.Thread.Sleep(10000);
				count=GetProcessCount(pProcessName);
				}
			if (count==0)
				{
				StartExe(pProcessExePath,pStartupFolder);
				}
			}

		//*************************************************************
		public static int GetProcessCount(string pProcessName)
			{
			Process[] procList = Process.GetProcesses();
			int count=0;
			foreach (Process p in procList) 
				{
				// ProcessName turns an unreadable process name into an "ERROR ..." string, so such
				// processes fail to match instead of throwing.
				if (ProcessName(p).Trim().ToUpper()==pProcessName.Trim().ToUpper())
					{
					count++;
					}
				}
			// Prints the count on every call, including each poll in a wait loop.
			Console.WriteLine("Count "+ pProcessName +" "+count.ToString());
			return count;
			}

		//*************************************************************
		public static int KillAllProcesses(string pProcessName)
			{
			Process[] procList = Process.GetProcesses();
			Console.WriteLine("killing processes "+pProcessName);
			int count=0;
			foreach (Process p in procList) 
				{
				if (p.ProcessName.Trim().ToUpper()==pProcessName.Trim().ToUpper())
					{
					Console.WriteLine("Killing "+p.ProcessName);
					p.Kill();
					}
				}
			return count;
			}


        //*************************************************************
        //***************************
        public static void StartExe(string pProcessExePath, string pStartupFolder)
        {
            Process p = new Process();
            // on Windows the executable extension is added when "pProcessExePath" has none
            if (!Utility.IsUnix())
            {
                // The check ignores case after trimming: "c:\pico\bin\PicoCommand" becomes
                // "c:\pico\bin\PicoCommand.EXE", while "tool.exe" is kept as given.
                if (!pProcessExePath.Trim().ToUpper().EndsWith(".EXE") && !pProcessExePath.Trim().ToUpper().EndsWith(".COM"))
                    p.StartInfo.FileName = pProcessExePath + ".EXE";
                else
                    p.StartInfo.FileName = pProcessExePath;
            }
            // on Unix the path is used as given
            else
            {
                p.StartInfo.FileName = pProcessExePath;
            }
            p.StartInfo.WorkingDirectory = pStartupFolder;
            p.Start();
        }

//***************************
public static string ProcessName(Process oProcess)
{
	try
	{
		return oProcess.ProcessName;
		}
	catch
		{
		return "ERROR "+oProcess.StartInfo.FileName;
		}
	}

		//*************************************************************
		/// <summary>
		/// Start the specified EXE in the shell.
		/// </summary>
		/// <param name="pProcessExePath">Program to run</param>
		/// <param name="pStartupFolder">Working directory for program</param>
		/// <param name="lineSwitch">Command line switch parameters</param>
		/// <returns>Standard Output</returns>
		public static string StartExe(string pProcessExePath, string pStartupFolder, string lineSwitch)
			{ return StartExe(pProcessExePath,pStartupFolder,lineSwitch,false); }

		public static string StartExe(string pProcessExePath, string pStartupFolder, string lineSwitch, bool pbRedirectOutput)
			{
			Process p=new Process();
			// on Windows the executable extension is added when "pProcessExePath" has none
			if (!Utility.IsUnix())
				{
				if ((!pProcessExePath.Trim().ToUpper().EndsWith(".EXE"))&&(!pProcessExePath.Trim().ToUpper().EndsWith(".COM")))
					p.StartInfo.FileName=pProcessExePath + ".EXE";
				else
					p.StartInfo.FileName=pProcessExePath;
				}
			// on Unix the path is used as given
			else
				{
				p.StartInfo.FileName=pProcessExePath;
				}
			if (pbRedirectOutput)
				{
				p.StartInfo.RedirectStandardError=true;
				p.StartInfo.RedirectStandardOutput=true;
				// Redirecting the streams requires UseShellExecute to be off.
				p.StartInfo.UseShellExecute=false;
				}
			if (Utility.IsUnix())
				{
				p.StartInfo.WorkingDirectory=pStartupFolder;
				p.StartInfo.Arguments=lineSwitch;
				p.Start();
				// The Windows branch below returns right after Start without waiting.
				if (!pbRedirectOutput) p.WaitForExit();
				}
			else
				{
				p.StartInfo.WorkingDirectory=pStartupFolder;
				p.StartInfo.Arguments=lineSwitch;
				p.Start();
				}
			if (pbRedirectOutput)
				{
				// Stderr is drained in the background while stdout is read to the end, so a full
				// stderr pipe cannot stall the child while this thread waits on stdout. The result
				// is all of stdout followed by all of stderr.
				System.Threading.Tasks.Task<string> oError=p.StandardError.ReadToEndAsync();
				return p.StandardOutput.ReadToEnd() + oError.Result;
				}
			else
				{
				return "";
				}
			}


		}
	}

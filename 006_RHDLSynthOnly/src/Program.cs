/*
 * Runs a synthesis pass driven by a text handshake file. Main writes "ready", unpacks the uploaded
 * directory, runs the Xilinx build with values from Settings, then writes "success" or the build's
 * error text. When lbRunOnce is false, Main loops instead, polling handshake.txt every two seconds
 * for "go" before each build and for "done" after it. The status helpers turn exceptions into
 * returned message strings, so callers test for an empty string rather than catching.
 */
using System;
using System.Threading;
using System.IO;
using RapidHDL;

namespace RHDLSynthOnly
{
    class Program
    {
        static void Main(string[] args)
        {
            // With this true, the loop condition for the "go" wait is false from the start, so the
            // wait is skipped and Main returns right after the first build.
            bool lbRunOnce = true;
			while(true)
			{
                if (WriteHandshake("ready"))
                {
                    Console.WriteLine("RHDLSynthOnly Ready...");
                }
                else
                {
                    Console.WriteLine("Error writing to file.");
                    return;
                }
                // wait for go signal
                string lsHandshake = "";
                while (lsHandshake != "go" && !lbRunOnce)
                {
                    WriteHandshake("ready");
                    Thread.Sleep(2000);
                    Console.Write(".");
                    // A failed read returns an error message, which is neither "go" nor "done", so
                    // polling just continues.
                    lsHandshake = ReadHandshake();
                }
                // The file reads "working" through the whole unpack and build, until the result
                // below overwrites it.
                WriteHandshake("working");
                // Unpack the zip
                Console.WriteLine("\n\nUnpacking...");
                RapidHDL.XilinxTools.UnpackUploadedDirectory("/home/synthuser/rhdl_out/", "v");

                // Build
                Console.WriteLine("\n\nCompiling...");
                
                Settings loSettings = new Settings();
                string lsResult = XilinxTools.LaunchXilinxBuild(
                    "", 
                    "/home/synthuser/rhdl_out/",
                    loSettings.TopComponentName,
                    loSettings.XilinxChip,
                    loSettings.OptimizeSpeed,
                    "CFBase-noppc.ucf");

                // LaunchXilinxBuild signals success with an empty string; any other text is itself
                // written to the handshake file as the status.
                if (lsResult == "")
                {
                    WriteHandshake("success");
                    Console.WriteLine("\n OK!");
                }
                else
                {
                    WriteHandshake(lsResult);
                    Console.WriteLine(lsResult);
                }

                if (lbRunOnce)
                    return;

                // wait for client to finish
                Console.WriteLine("Waiting For Client");
                lsHandshake = "";
                while (lsHandshake != "done")
                {
                    Thread.Sleep(2000);
                    Console.Write(".");
                    lsHandshake = ReadHandshake();
                }
            }
        }

		public static String ReadHandshake()
		{
			return ReadStatusFile("handshake.txt");
		}
		
		/// <summary>
		/// Returns false when WriteStatusFile reports an error, so Main stops with "Error writing
		/// to file.".
		/// </summary>
		public static bool WriteHandshake(string psStatus)
		{
			if (WriteStatusFile("handshake.txt", psStatus) != "") return false;
			return true;
		}

        public static string WriteStatusFile(string psFileName, string psStatus)
        {
            try
            {
                StreamWriter loWriter = TextFile.OpenFileReWrite(psFileName);
                loWriter.Write(psStatus);
                loWriter.Close();
                // The empty string is the success value that WriteHandshake tests for.
                return "";
            }
            catch
            {
                return "Unable to open status file : " + psFileName;
            }
        }

        public static string ReadStatusFile(string psFileName)
        {
            try
            {
                StreamReader loReader = TextFile.OpenFileRead(psFileName);
                string lsText = loReader.ReadToEnd();
                loReader.Close();
                return lsText;
            }
            catch
            {
                // The failure text is returned in place of file contents, so a caller sees it as
                // ordinary handshake text.
                return "Unable to read status file : " + psFileName;
            }
        }
    }
}

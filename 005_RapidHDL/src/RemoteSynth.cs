/*
 * Runs a synthesis build on a remote build server and brings the results back, coordinating with
 * the server through a shared handshake text file. XilinxRemoteBuild drives the sequence: it
 * checks the server is not working, uploads a gzipped tar of the Verilog files plus xst.prj, and
 * negotiates a start. It then polls until the server's status is no longer "working", downloads
 * the logs and the bit file, reads the final status and hands the handshake back as "done". Every
 * handshake read or write passes through the fixed local staging file c:\temp\handshake.txt, which
 * is downloaded from or uploaded to the server each time.
 */
using System;
using RapidHDL;
using System.IO;
using System.Windows.Forms;

namespace RapidHDL
{
    public class RemoteSynth
    {
        private Structure oStructure;
        private Settings oSettings;

        public RemoteSynth(Structure poStructure)
        {
            oStructure = poStructure;
            oSettings = oStructure.RapidHardware.Settings;
        }

        /// <summary>
        /// Returns an empty string on success, otherwise a status or error message. The poll loop
        /// sleeps one second per pass and pumps Windows Forms messages so the UI stays responsive.
        /// The result is read before CompleteXilinxSynthesis, because that call overwrites the
        /// handshake with "done".
        /// </summary>
        public string XilinxRemoteBuild()
        {
            // check if the server is ready (busy flag)
            if (CheckXilinxSynthesisBusy()) return ("Remote server is busy");

            if (!UploadFileDirectory(oSettings.OutputPath, "v", oSettings.BuildServerPath)) return ("Error uploading files to remote server");
            if (!PostFile(TextFile.BuildFileName(oSettings.OutputPath, "xst.prj"), "xst.prj", oSettings.BuildServerPath)) return ("Error uploading xst.prj");

            string lsHandshake = StartXilinxSynthesis();
            if (lsHandshake != "ok") return (lsHandshake);
            while (CheckXilinxSynthesisBusy())
            {
                System.Threading.Thread.Sleep(1000);
                System.Windows.Forms.Application.DoEvents();
            }

            GetRemoteFiles();

            string lsResult = ReadHandshake();
            CompleteXilinxSynthesis();

            if (lsResult == "success") return ("");
            else return (lsResult);
        }

        public bool UploadFileDirectory(string psFolderPath, string psFilterExtention, string psURL)
        {
            Synth oSynth = new Synth(psURL);
            if (!TextFile.FolderExists(psFolderPath)) return false;

            // Archive names follow the extension: "v" gives v.o.tar, gzipped to v.o.tar.gz; "*"
            // gives all.o.tar.gz, built from a shell glob instead of an explicit file list.
            string lsArchiveName = psFilterExtention + ".o.tar.gz";
            if (psFilterExtention == "*") lsArchiveName = "all.o.tar.gz";

            // Old .tar and .gz files are removed first so that no archive from an earlier run sits
            // beside the new one.
            TextFile.WipeDirectory(psFolderPath, "*.tar");
            TextFile.WipeDirectory(psFolderPath, "*.gz");

            string lsProgram = "tar";
            string lsParams = " -cvf " + psFilterExtention + ".o.tar " + String.Join(" ", Array.ConvertAll(Directory.GetFiles(TextFile.OSPath(psFolderPath), "*." + psFilterExtention), Path.GetFileName));
            if (psFilterExtention == "*") lsParams = " -cvf " + "all.o.tar" + " *." + psFilterExtention;

            // Any running tar is killed first because the wait loop below counts every process
            // with that name, so another instance would hold it up.
            ShellControl.KillAllProcesses(lsProgram);
            ShellControl.StartExe(lsProgram, psFolderPath, lsParams);
            while (ShellControl.GetProcessCount(lsProgram) > 0)
            {
                System.Threading.Thread.Sleep(2000);
            }

            lsProgram = "gzip";
            lsParams = " " + psFilterExtention + ".o.tar";
            if (psFilterExtention == "*") lsParams = " " + "all.o.tar";

            ShellControl.KillAllProcesses(lsProgram);
            ShellControl.StartExe(lsProgram, psFolderPath, lsParams);
            while (ShellControl.GetProcessCount(lsProgram) > 0)
            {
                System.Threading.Thread.Sleep(2000);
            }

            if (!PostFile(TextFile.BuildFileName(psFolderPath, lsArchiveName), lsArchiveName, oSettings.BuildServerPath)) return false;
            return true;
        }

        public void GetRemoteFiles()
        {
            // Fetches each synthesis log for the top component, then the bit file, into the output
            // path; individual download failures are ignored here.
            string[] lsFiles = XilinxTools.LogFileNames(oSettings.TopComponentName);
            foreach (string lsFile in lsFiles)
            {
                string lsFullFile = TextFile.BuildFileName(oSettings.OutputPath, lsFile);
                GetFile(lsFullFile, lsFile, oSettings.BuildServerPath);
            }
            string lsBitFile = oSettings.TopComponentName + ".bit";
            string lsFullBitFile = TextFile.BuildFileName(oSettings.OutputPath, lsBitFile);
            GetFile(lsFullBitFile, lsBitFile, oSettings.BuildServerPath);
        }

        public bool PostFile(string psFullFilePath, string psShortFileName, string psURL)
        {
            Synth oSynth = new Synth(psURL);
            try
            {
                // The whole file is read into memory and sent in one PutFile call with the current
                // user's default credentials. Any exception, including a file too long for
                // Convert.ToInt32, makes the method return false.
                BinaryReader oReader = new BinaryReader(File.Open(TextFile.OSPath(psFullFilePath), FileMode.Open, FileAccess.Read));
                oSynth.Credentials = System.Net.CredentialCache.DefaultCredentials;
                oReader.BaseStream.Position = 0;
                byte[] lbBytes = oReader.ReadBytes(Convert.ToInt32(oReader.BaseStream.Length));
                oReader.Close();
                oSynth.PutFile(lbBytes, psShortFileName);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public bool GetFile(string psFullFilePath, string psShortFileName, string psURL)
        {
            Synth oSynth = new Synth(psURL);
            oSynth.Credentials = System.Net.CredentialCache.DefaultCredentials;
            try
            {
                byte[] lbBytes = oSynth.GetFile(psShortFileName);

                // FileMode.Create replaces any existing local file with the downloaded bytes.
                BinaryWriter oWriter = new BinaryWriter(File.Open(TextFile.OSPath(psFullFilePath), FileMode.Create, FileAccess.Write));
                oWriter.Write(lbBytes, 0, lbBytes.Length);
                oWriter.Close();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public string ReadHandshake()
        {
            // "ERROR" marks a failed download; a failed local read instead yields the "Unable to
            // read" text, which callers treat as an unrecognised status.
            if (!GetFile("c:\\temp\\handshake.txt", "handshake.txt", oSettings.BuildServerPath)) return "ERROR";
            return ReadStatusFile("c:\\temp\\handshake.txt");
        }

        public bool WriteHandshake(string psStatus)
        {
            WriteStatusFile("c:\\temp\\handshake.txt", psStatus);
            if (!PostFile("c:\\temp\\handshake.txt", "handshake.txt", oSettings.BuildServerPath)) return false;
            return true;
        }

        public string WriteStatusFile(string psFileName, string psStatus)
        {
            try
            {
                StreamWriter oStreamWriter = TextFile.OpenFileReWrite(psFileName);
                oStreamWriter.Write(psStatus);
                oStreamWriter.Close();
                return "";
            }
            catch
            {
                return "Unable to open status file : " + psFileName.ToString();
            }
        }

        public string ReadStatusFile(string psFileName)
        {
            try
            {
                StreamReader oStreamReader = TextFile.OpenFileRead(psFileName);
                string lsResult = oStreamReader.ReadToEnd();
                oStreamReader.Close();
                return lsResult;
            }
            catch
            {
                return "Unable to read status file : " + psFileName.ToString();
            }
        }

        public string StartXilinxSynthesis()
        {
            string lsStatus = ReadHandshake();
            if (lsStatus == "busy") return lsStatus;
            if (lsStatus == "ERROR") return ("SERVER CONNECTION ERROR");
            // Any status other than busy, ERROR or ready is reset by posting "done", then re-read
            // after five seconds in the hope that the server has moved to "ready".
            if (lsStatus != "ready")
            {
                if (!WriteHandshake("done")) return ("CANNOT WRITE TO SERVER");
                System.Threading.Thread.Sleep(5000);
                lsStatus = ReadHandshake();
            }
            if (lsStatus != "ready")
            {
                return ("Server Handshake Error - " + lsStatus);
            }
            else
            {
                // After "go" is posted, the four-second pause comes before the caller's first busy
                // check. If the server has not written "working" by then, the caller's poll loop
                // ends at once.
                WriteHandshake("go");
                System.Threading.Thread.Sleep(4000);
                return ("ok");
            }
        }

        public bool CheckXilinxSynthesisBusy()
        {
            string lsStatus = ReadHandshake();
            // Only "working" counts as busy; "busy", "ready" or an error text all return false.
            if (lsStatus == "working") return true;
            return false;
        }

        public string CompleteXilinxSynthesis()
        {
            string lsResult = ReadHandshake();
            WriteHandshake("done");
            return lsResult;
        }
    }
}

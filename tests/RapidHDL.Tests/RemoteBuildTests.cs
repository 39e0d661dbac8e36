/*
 * Runs the remote build in child processes. Run clears a per-test folder, creates its server
 * subfolder and hands a job name to VerilogTests.RunIsolated along with the expected exit code.
 * The test then checks the child's printed output and the files left in the folder. Job
 * bind-mounts that server subfolder on the worker's fixed folder, so files written there end up in
 * the test's folder. The worker job builds an uploaded archive with RHDLSynthOnly. The client job
 * starts the build server, waits until it answers, and builds a design remotely, answering No to
 * each message box from an Idle handler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// The remote build: the worker 006 RHDLSynthOnly and the build server's stand-in
    /// (stubs/buildserver under stubs/asmxhost). They kill every tar, gzip and tool process they
    /// see, so each job runs in its own PID namespace, with its folder mounted on the worker's
    /// fixed /home/synthuser/rhdl_out/.
    /// </summary>
    public class RemoteBuildTests
    {
        /// <summary>
        /// Five folders above the test output is the checkout root, from which the tools and the
        /// built worker and host programs are found.
        /// </summary>
        static readonly string sRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../"));
        /// <summary>
        /// sDir is the worker's fixed folder. sTop is a minimal top module, and the tests expect
        /// its text back as the built bit file.
        /// </summary>
        const string sDir = "/home/synthuser/rhdl_out/", sTop = "module CFBase(input CLK_I);\nendmodule\n";

        /// <summary>
        /// Sets up the worker's folder as the README does, with the stand-in tools on PATH; the
        /// design is top.v with an xst.prj naming psVerilog. "worker": runs RHDLSynthOnly on an
        /// uploaded archive and prints the handshake; "client": starts the build server and builds
        /// the design there, printing the transcript and the title of the message box it answers No;
        /// "noserver": the same with no build server running.
        /// </summary>
        internal static int Job(string psJob, string psVerilog, string psFolder)
        {
            Directory.CreateDirectory(sDir);
            // After the bind, whatever lands in sDir is stored in psFolder's server subfolder,
            // which the test reads after the child exits.
            Process.Start("mount", "--bind " + psFolder + "server " + sDir).WaitForExit();
            File.Copy(sRoot + "stubs/xilinx/ise.exe", sDir + "ise.exe");
            File.WriteAllText(sDir + "CFBase-noppc.ucf", "");
            // The handshake starts at "ready". The worker test expects "success" after a build,
            // and the client test expects the server's copy to still read "ready".
            File.WriteAllText(sDir + "handshake.txt", "ready");
            // The tool folder goes first on PATH so that its tools are found before any others
            // with the same names.
            Environment.SetEnvironmentVariable("PATH", sRoot + "stubs/xilinx:" + Environment.GetEnvironmentVariable("PATH"));
            if (psJob == "worker")
            {
                File.WriteAllText(sDir + "top.v", sTop);
                File.WriteAllText(sDir + "xst.prj", "verilog work " + psVerilog + "\n");
                // The archive holds only top.v, and top.v is then deleted, so the worker can only
                // get it back from the archive.
                Process.Start("tar", "-czf " + sDir + "v.o.tar.gz -C " + sDir + " top.v").WaitForExit();
                File.Delete(sDir + "top.v");
                Process.Start(new ProcessStartInfo("mono", sRoot + "006_RHDLSynthOnly/bin/Debug/net48/RHDLSynthOnly.exe") { WorkingDirectory = sDir, UseShellExecute = false }).WaitForExit();
                Console.Write("handshake " + File.ReadAllText(sDir + "handshake.txt") + "\n");
                return 0;
            }
            // A free port is picked for the noserver job too, so its client targets a port that
            // nothing listens on and the upload fails.
            int iPort = FPGAServer.FreePort();
            string sServer = "127.0.0.1:" + iPort, sOut = psFolder + "client/";
            if (psJob == "client")
                Process.Start(new ProcessStartInfo("mono", sRoot + "stubs/asmxhost/bin/Debug/net48/asmxhost.exe " + iPort + " " + sRoot + "stubs/buildserver/web") { UseShellExecute = false });
            // For the client only, this polls for the handshake up to 61 times, 500 ms apart
            // (about 30 seconds), and rethrows the last WebException. For the other jobs the loop
            // body never runs.
            for (int i = 0; psJob == "client"; i++)
                try { new Synth(sServer).GetFile("handshake.txt"); break; }
                catch (WebException) { if (i == 60) throw; System.Threading.Thread.Sleep(500); }
            FpgaTests.LinkPicoCommand();
            // the client's copy of the handshake, c:\temp\handshake.txt, is c:/temp/ in its working folder
            Directory.CreateDirectory(sOut + "c:/temp");
            // With sOut as working folder, the relative c:/temp path resolves inside it.
            Directory.SetCurrentDirectory(sOut);
            File.WriteAllText(sOut + "top.v", sTop);
            File.WriteAllText(sOut + "xst.prj", "verilog work " + psVerilog + "\n");
            RapidHardware oHardware = new RapidHardware();
            Settings oSettings = new Settings();
            oSettings.OutputPath = sOut;
            oSettings.BuildRemote = true;
            oSettings.BuildServerPath = sServer;
            oHardware.ReplaceSettings(oSettings);
            // The handler answers the first form not yet set to No and prints its title so the
            // test sees which box came up. Setting DialogResult closes a modal box.
            Application.Idle += delegate
            {
                foreach (Form oForm in Application.OpenForms)
                    if (oForm.DialogResult != DialogResult.No)
                    {
                        Console.Write("box " + oForm.Text + "\n");
                        oForm.DialogResult = DialogResult.No;
                        return;
                    }
            };
            // Returns 0 on success and 1 on failure, which RunIsolated compares with the exit code
            // it expects.
            bool bOK = oHardware.Structure.BuildHardware(false);
            Console.Write(oHardware.Transcript.GetTranscript());
            return bOK ? 0 : 1;
        }

        static string Folder(string psName)
        {
            // The trailing slash lets callers append subfolder and file names directly.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rhdl_test_remote_" + psName) + "/";
        }

        static string Run(string psName, string psJob, string psVerilog, int piExit)
        {
            string sFolder = Folder(psName);
            // An earlier run's folder is removed so that files left over from it cannot satisfy
            // the assertions.
            if (Directory.Exists(sFolder)) Directory.Delete(sFolder, true);
            Directory.CreateDirectory(sFolder + "server");
            return VerilogTests.RunIsolated("buildserver " + psJob + " " + psVerilog + " " + sFolder, piExit);
        }

        [Fact]
        public void WorkerBuildsTheUploadedArchiveAndWritesSuccess()
        {
            Assert.Contains("handshake success\n", Run("worker", "worker", "top.v", 0));
            // The bit file holds the text of top.v, which existed only inside the archive by then.
            Assert.Equal(sTop, File.ReadAllText(Folder("worker") + "server/CFBase.bit"));
            Assert.Contains("-p " + new Settings().XilinxChip + "\n", File.ReadAllText(Folder("worker") + "server/CFBase.xst"));
        }

        [Fact]
        public void DesignBuiltOnTheBuildServerFetchesItsLogsAndBitFile()
        {
            string sFolder = Folder("client");
            Assert.Contains("Building Remotely\nSynthesis Completed\nBitfile Loaded\n", Run("client", "client", "top.v", 0));
            Assert.Equal(sTop, File.ReadAllText(sFolder + "client/CFBase.bit"));
            Assert.Contains("Synthesized CFBase", File.ReadAllText(sFolder + "client/CFBase.srp"));
            Assert.Equal("ready", File.ReadAllText(sFolder + "server/handshake.txt"));
        }

        [Fact]
        public void FailingToolOnTheBuildServerIsReportedByTheClient()
        {
            // xst.prj names gone.v, which was never written, so the tool fails. The client then
            // shows its message box and exits with 1.
            string sOutput = Run("failing", "client", "gone.v", 1);
            Assert.Contains("box Remote Build Hardware\n", sOutput);
            Assert.Contains("Building Remotely\nFailed running Remote Synthesis\nxst errors:\nERROR:Xst - cannot read " + sDir + "xst.prj gone.v\n", sOutput);
            Assert.DoesNotContain("Runtime Error", sOutput);
        }

        [Fact]
        public void BuildServerThatIsDownIsReportedByTheClient()
        {
            string sOutput = Run("noserver", "noserver", "top.v", 1);
            Assert.Contains("box Remote Build Hardware\n", sOutput);
            Assert.Contains("Building Remotely\nFailed running Remote Synthesis\nError uploading files to remote server\n", sOutput);
        }

        [Fact]
        public async Task AsyncFetchReportsItsErrorToTheCaller()
        {
            // Nothing listens on a freshly freed port, so the fetch fails and the error arrives
            // through GetFileCompleted.
            Synth oSynth = new Synth("127.0.0.1:" + FPGAServer.FreePort());
            TaskCompletionSource<Exception> oDone = new TaskCompletionSource<Exception>();
            // The TaskCompletionSource turns the event-based call into something the test can
            // await.
            oSynth.GetFileCompleted += delegate (object sender, GetFileCompletedEventArgs e) { oDone.SetResult(e.Error); };
            oSynth.GetFileAsync("handshake.txt");
            Assert.IsType<WebException>(await oDone.Task);
        }
    }
}

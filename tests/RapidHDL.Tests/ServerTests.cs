/*
 * Hosts the FPGA web services in a child process for the tests. FPGAServer, shared as a class
 * fixture, finds the checkout root by walking up to RapidHDL.sln and copies the web app into a
 * fresh temp folder. It then starts the host on a free loopback port and polls HelloWorld until it
 * answers, and Dispose kills the host and deletes the folder. ServerTests call each web method
 * directly. They also run RemoteJob through VerilogTests.RunIsolated, so that a design builds and
 * starts against the hosted server or against a port with nothing on it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// The FPGA server (004's web services under stubs/asmxhost) on a free loopback port, its web
    /// app copied to a temporary folder so the bit files it receives stay out of the checkout.
    /// </summary>
    public class FPGAServer : IDisposable
    {
        public string Server, AppFolder, Root;
        Process oHost;

        public FPGAServer()
        {
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Root + "RapidHDL.sln")) Root = Path.GetDirectoryName(Root.TrimEnd('/')) + "/";
            FpgaTests.LinkPicoCommand();
            string sWeb = Root + "004_RapidHDL/web";
            // A GUID name keeps repeated runs from sharing a folder.
            AppFolder = Path.Combine(Path.GetTempPath(), "fpgaserver" + Guid.NewGuid().ToString("N"));
            foreach (string s in Directory.GetFiles(sWeb, "*", SearchOption.AllDirectories))
            {
                // Each file keeps its path relative to sWeb, so the tree is mirrored under
                // AppFolder.
                string sTo = AppFolder + s.Substring(sWeb.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(sTo));
                File.Copy(s, sTo);
            }
            int iPort = FreePort();
            Server = "127.0.0.1:" + iPort;
            // The paths are quoted so that spaces in them do not split the arguments.
            oHost = Process.Start(new ProcessStartInfo("mono", "\"" + Root + "stubs/asmxhost/bin/Debug/net48/asmxhost.exe\" " + iPort + " \"" + AppFolder + "\"") { UseShellExecute = false });
            // Polls up to 61 times, 500 ms apart, and rethrows the last WebException if the host
            // never answers.
            for (int i = 0; ; i++)
                try { new PicoIOSvc(Server).HelloWorld(); break; }
                catch (WebException) { if (i == 60) throw; System.Threading.Thread.Sleep(500); }
        }

        public static int FreePort()
        {
            // Port 0 makes the system pick a free port; the listener is stopped so the host can
            // bind that port.
            TcpListener oPort = new TcpListener(IPAddress.Loopback, 0);
            oPort.Start();
            int iPort = ((IPEndPoint)oPort.LocalEndpoint).Port;
            oPort.Stop();
            return iPort;
        }

        public void Dispose()
        {
            oHost.Kill();
            Directory.Delete(AppFolder, true);
        }
    }

    /// <summary>
    /// Tests in one xUnit collection do not run in parallel, so the classes that use the card's
    /// state take turns.
    /// </summary>
    [Collection("Pico card")]
    public class ServerTests : IClassFixture<FPGAServer>
    {
        FPGAServer oServer;

        public ServerTests(FPGAServer poServer)
        {
            oServer = poServer;
        }

        [Fact]
        public void EachWebMethodAnswersTheWorkbenchClients()
        {
            PicoSvc oPico = new PicoSvc(oServer.Server);
            // A stale cfbase.bit lets the test see PrepareBitFile remove it.
            File.WriteAllText(Path.Combine(oServer.AppFolder, "cfbase.bit"), "old");
            Assert.Equal("OK", oPico.PrepareBitFile("CFBase"));
            Assert.False(File.Exists(Path.Combine(oServer.AppFolder, "cfbase.bit")));
            // The three bytes put through Synth must come out at /pico/bin/cfbase.bit after
            // UploadBitFile.
            new Synth(oServer.Server).PutFile(new byte[] { 1, 2, 3 }, "cfbase.bit");
            Assert.Equal("OK", oPico.UploadBitFile("CFBase"));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes("/pico/bin/cfbase.bit"));

            PicoIOSvc oIO = new PicoIOSvc(oServer.Server);
            Assert.Equal("Hello World", oIO.HelloWorld());
            Assert.Equal("cfbase.bit\ncfbase.bit\n", oIO.Attach("cfbase.bit"));
            oIO.StoreAddress(5);
            oIO.WriteData(9);
            Assert.Equal(9, oIO.Read(5));
            oIO.Reset();
            Assert.Equal(0, oIO.Read(5));
            oIO.StartClock();
            oIO.StartClockCycles(50);
            oIO.StopClock();
            // The status reads 1 before any words are written and 0 once three are. ReadArray(24)
            // then returns those three followed by 21 zeros.
            Assert.Equal(1, oIO.ReadIOStatusReg());
            oIO.WriteArray("1,2,3");
            Assert.Equal(0, oIO.ReadIOStatusReg());
            Assert.Equal("1,2,3" + string.Concat(Enumerable.Repeat(",0", 21)), oIO.ReadArray(24));
        }

        const string sTop = "module CFBase(input CLK_I);\nendmodule\n";

        /// <summary>
        /// A design on the board behind psServer (started first when pbStart), built with the Xilinx stand-ins in psOut (run in
        /// its own PID namespace: the build kills every process named like its tools); then the
        /// start-up IO test.
        /// </summary>
        internal static int RemoteJob(string psServer, string psOut, string psRoot, bool pbStart)
        {
            // sTop is also what DesignNamingTheServerLoadsItsBitFileAndStartsRemotely reads back
            // from /pico/bin/cfbase.bit.
            File.WriteAllText(psOut + "top.v", sTop);
            File.WriteAllText(psOut + "xst.prj", "verilog work top.v\n");
            RapidHardware oHardware = new RapidHardware();
            Settings oSettings = new Settings();
            oSettings.RunFromXilinx = true;
            oSettings.SkipVerilogGeneration = true;
            oSettings.UseReset = false;
            oSettings.RemoteFPGAServer = psServer;
            oSettings.OutputPath = psOut;
            oSettings.XilinxToolsPath = psRoot + "stubs/xilinx/";
            oHardware.ReplaceSettings(oSettings);
            // With pbStart false only BuildHardware runs. With it true, StartRapidHardware must
            // succeed first, and the build is skipped if it fails.
            bool bOK = (!pbStart || oHardware.StartRapidHardware()) && oHardware.Structure.BuildHardware(false);
            Console.Write(oHardware.Transcript.GetTranscript());
            // The nonzero exit is matched against the code the test expects from RunIsolated.
            if (!bOK) return 1;
            FpgaTests.PrintIOTest(oHardware);
            // What the window's Reset and Step buttons call (the design has no reset line).
            Console.Write("reset " + oHardware.FPGAInterface.Reset() + " go " + oHardware.SystemInterface.SystemControl.Go(5) + "\n");
            return 0;
        }

        string Remote(string psServer, string psStart, int piExit)
        {
            // Each run gets its own GUID subfolder of the app folder.
            string sOut = Path.Combine(oServer.AppFolder, Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(sOut);
            // psStart is "start" or "build" and is passed on as the last argument.
            return VerilogTests.RunIsolated("remote " + psServer + " " + sOut + " " + oServer.Root + " " + psStart, piExit);
        }

        [Fact]
        public void DesignNamingTheServerLoadsItsBitFileAndStartsRemotely()
        {
            string sTranscript = Remote(oServer.Server, "start", 0);
            Assert.Equal(sTop, File.ReadAllText("/pico/bin/cfbase.bit"));
            Assert.Contains("Bitfile Loaded\n", sTranscript);
            Assert.Contains("io 55\nio 0\nio 10\nreset True go True\n", sTranscript);
        }

        [Fact]
        public void ServerThatIsDownIsReportedInTheTranscript()
        {
            // Nothing listens on a freshly freed port, so synthesis completes locally and the
            // failure shows as a runtime error, with exit code 1.
            Assert.Contains("Synthesis Completed\nRuntime Error: ", Remote("127.0.0.1:" + FPGAServer.FreePort(), "build", 1));
        }

        [Fact]
        public void ServerToolWritingMoreThanAPipeHoldsReturnsItsWholeOutput()
        {
            // The server's ShellControl type is loaded from the built web assembly and given to
            // the shared check for long output.
            FpgaTests.AssertWholeOutputOfALongRun(System.Reflection.Assembly.LoadFrom(oServer.Root + "004_RapidHDL/web/bin/PicoInvokeWebSvc.dll").GetType("RapidHDL.ShellControl"));
        }

        [Fact]
        public void UploadBitFileRefusesABadTopComponentName()
        {
            // A name that climbs out with "../" gets the error text instead of "OK".
            Assert.StartsWith("Invalid top component name", new PicoSvc(oServer.Server).UploadBitFile("../CFBase"));
        }
    }
}

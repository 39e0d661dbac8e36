// Stands in for the build server's web service SynthXilinx.asmx, which the workbench calls through
// RapidHDL.Synth (005 XilinxSynth.cs). Its files are those of /home/synthuser/rhdl_out/, the folder
// of the build worker 006 RHDLSynthOnly, handshake.txt among them: when the client writes "go"
// there, the worker (bin/RHDLSynthOnly.exe) is started in that folder; "done" makes it "ready".
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Services;

namespace BuildServer
{
    [WebService(Namespace = "http://synth-server.example/RemoteSynth")]
    public class Synth : WebService
    {
        const string sFolder = "/home/synthuser/rhdl_out/";

        [WebMethod]
        public byte[] GetFile(string filename)
        {
            return File.ReadAllBytes(sFolder + filename);
        }

        [WebMethod]
        public void PutFile(byte[] buffer, string filename)
        {
            File.WriteAllBytes(sFolder + filename, buffer);
            string sStatus = filename == "handshake.txt" ? Encoding.UTF8.GetString(buffer) : "";
            if (sStatus == "go")
                Process.Start(new ProcessStartInfo("mono", "\"" + HttpRuntime.BinDirectory + "RHDLSynthOnly.exe\"") { WorkingDirectory = sFolder, UseShellExecute = false });
            if (sStatus == "done")
                File.WriteAllText(sFolder + filename, "ready");
        }
    }
}

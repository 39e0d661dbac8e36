using System;
using System.IO;
using System.Web.Services;

namespace PicoInvokeWebSvc
{
    /// <summary>
    /// SynthXilinx.asmx on the FPGA server: only PutFile, which the workbench (RapidHDL.Synth) uses
    /// to send the bit file into the folder PicoSvc.UploadBitFile loads it from.
    /// </summary>
    [WebService(Namespace = "http://synth-server.example/RemoteSynth")]
    public class Synth : System.Web.Services.WebService
    {
        [WebMethod]
        public void PutFile(byte[] buffer, string filename)
        {
            File.WriteAllBytes(Server.MapPath(filename), buffer);
        }
    }
}

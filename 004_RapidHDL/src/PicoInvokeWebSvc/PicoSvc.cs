/*
 * Web methods that manage a bit file named after a top component, kept in the service's own folder
 * (Server.MapPath(".")). PrepareBitFile deletes any existing copy so the client can upload a fresh
 * one. UploadBitFile hands that file to PicoCommand in two runs, "/c" then "/w", and returns "OK"
 * once both runs have ended. Both methods accept only names of letters, digits, underscores and
 * hyphens, and lower-case the name to form "<name>.bit".
 */
using System;
using System.Web;
using System.Web.Services;

using RapidHDL;
using System.Threading;
using System.Text.RegularExpressions;


namespace PicoInvokeWebSvc
{
    [WebService(Namespace = "http://fpga-server.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class PicoSvc : System.Web.Services.WebService
    {
        // clears an old bit file, which the client then replaces by PutFile to SynthXilinx.asmx
        [WebMethod]
        public string PrepareBitFile(String psTopComponent)
        {
            // The pattern rejects empty names and any path separator, dot or space, so the name
            // cannot leave the folder or split the command line.
            if (String.IsNullOrEmpty(psTopComponent) || !Regex.IsMatch(psTopComponent, @"^[A-Za-z0-9_\-]+$")) return "Invalid top component name " + psTopComponent;
            TextFile.DeleteFile(Server.MapPath("."), psTopComponent.ToLower() + ".bit");
            return "OK";
        }

        [WebMethod]
        public string UploadBitFile(String psTopComponent)
        {
            if (String.IsNullOrEmpty(psTopComponent) || !Regex.IsMatch(psTopComponent, @"^[A-Za-z0-9_\-]+$")) return "Invalid top component name " + psTopComponent;
            string wFolder = Server.MapPath(".");
            string picoprog = "PicoCommand";
            string lineSwitch = "/c " + psTopComponent.ToLower() + ".bit " + TextFile.BuildFileName(wFolder, psTopComponent.ToLower() + ".bit");
            ShellControl.StartExe(@"c:\pico\bin\" + picoprog, wFolder, lineSwitch);
            // StartExe does not wait on Windows, so this loop polls every 2 s until no process
            // named PicoCommand is running anywhere on the machine.
            while (ShellControl.GetProcessCount(picoprog) > 0)
            {
                System.Threading.Thread.Sleep(2000);
            }

            // The "/w" run only begins after the "/c" run has ended.
            lineSwitch = "/w " + TextFile.BuildFileName(wFolder, psTopComponent.ToLower() + ".bit");
            ShellControl.StartExe(@"c:\pico\bin\" + picoprog, wFolder, lineSwitch);
            while (ShellControl.GetProcessCount(picoprog) > 0)
            {
                System.Threading.Thread.Sleep(1000);
            }
            return "OK";
        }
    }
}

// Stands in for the web server (IIS, or xsp4, which does not start on Debian's Mono 6.8) that
// hosts the FPGA server's ASMX services: an HttpListener on 127.0.0.1 hands each request to
// System.Web's own runtime. Usage: mono asmxhost.exe <port> <web app folder> [host name that
// resolves to 127.0.0.1, for a design that names its server so]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Hosting;

class Host : MarshalByRefObject
{
    static void Main(string[] args)
    {
        string sDir = Path.GetFullPath(args[1]);
        // the runtime loads this type in the app's domain, which looks in the app's bin/
        File.Copy(typeof(Host).Assembly.Location, Path.Combine(sDir, "bin", "asmxhost.exe"), true);
        ((Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", sDir)).Run("http://" + (args.Length > 2 ? args[2].ToLower() : "127.0.0.1") + ":" + args[0] + "/");
    }

    public void Run(string sPrefix)
    {
        HttpListener oListener = new HttpListener();
        oListener.Prefixes.Add(sPrefix);
        oListener.Start();
        Console.WriteLine("Listening on " + sPrefix);
        while (true) HttpRuntime.ProcessRequest(new Request(oListener.GetContext()));
    }
}

class Request : SimpleWorkerRequest
{
    HttpListenerContext oContext;
    byte[] baBody;
    MemoryStream oOut = new MemoryStream();

    public Request(HttpListenerContext poContext) : base(poContext.Request.Url.AbsolutePath.TrimStart('/'), poContext.Request.Url.Query.TrimStart('?'), TextWriter.Null)
    {
        oContext = poContext;
        MemoryStream oBody = new MemoryStream();
        poContext.Request.InputStream.CopyTo(oBody);
        baBody = oBody.ToArray();
    }

    public override string GetHttpVerbName() { return oContext.Request.HttpMethod; }
    public override string GetKnownRequestHeader(int piIndex) { return oContext.Request.Headers[GetKnownRequestHeaderName(piIndex)]; }
    public override string[][] GetUnknownRequestHeaders()
    {
        return oContext.Request.Headers.AllKeys.Where(s => GetKnownRequestHeaderIndex(s) < 0).Select(s => new[] { s, oContext.Request.Headers[s] }).ToArray();
    }
    public override byte[] GetPreloadedEntityBody() { return baBody; }
    public override bool IsEntireEntityBodyIsPreloaded() { return true; }
    public override void SendStatus(int piCode, string psText) { oContext.Response.StatusCode = piCode; }
    public override void SendKnownResponseHeader(int piIndex, string psValue)
    {
        if (piIndex != HeaderContentLength) oContext.Response.Headers[GetKnownResponseHeaderName(piIndex)] = psValue;
    }
    public override void SendUnknownResponseHeader(string psName, string psValue) { oContext.Response.Headers[psName] = psValue; }
    public override void SendResponseFromMemory(byte[] pbaData, int piLength) { oOut.Write(pbaData, 0, piLength); }
    public override void FlushResponse(bool pbFinal) { }
    public override void EndOfRequest() { oContext.Response.Close(oOut.ToArray(), false); }
}

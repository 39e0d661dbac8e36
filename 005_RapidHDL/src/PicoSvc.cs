using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

/// <summary>
/// Client of the FPGA server's PicoSvc web service, which loads a bit file onto the card.
/// </summary>
[WebServiceBinding(Name = "PicoSvcSoap", Namespace = "http://fpga-server.example/")]
[GeneratedCode("wsdl", "2.0.50727.3038")]
[DebuggerStepThrough]
[DesignerCategory("code")]
public class PicoSvc : SoapHttpClientProtocol
{
    public PicoSvc(string pstrURL)
    {
        this.Url = "http://" + pstrURL + "/PicoSvc.asmx";
    }

    [SoapDocumentMethod("http://fpga-server.example/PrepareBitFile", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public string PrepareBitFile(string psTopComponent)
    {
        object[] results = this.Invoke("PrepareBitFile", new object[] { psTopComponent });
        return (string)results[0];
    }

    [SoapDocumentMethod("http://fpga-server.example/UploadBitFile", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public string UploadBitFile(string psTopComponent)
    {
        object[] results = this.Invoke("UploadBitFile", new object[] { psTopComponent });
        return (string)results[0];
    }
}

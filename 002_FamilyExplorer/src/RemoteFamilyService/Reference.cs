/*
 * A SOAP client for the family server with one synchronous call, StartDir, which posts a
 * document/literal request and gives back the server's boolean answer.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;


namespace FamilyExplorer.RemoteFamilyService
{
    [DebuggerStepThrough, GeneratedCode("System.Web.Services", "4.0.30319.33440"), DesignerCategory("code")]
    [WebServiceBinding(Name = "WebServiceSoap", Namespace = "http://tempuri.org/")]
    public class WebService : SoapHttpClientProtocol
    {
        public WebService()
        {
            // The endpoint is read from the application settings at construction; setting Url
            // afterwards points this one instance elsewhere.
            this.Url = global::FamilyExplorer.Properties.Settings.Default.FamilyExplorer_RemoteFamilyService_WebService;
        }

        [SoapDocumentMethod("http://tempuri.org/StartDir", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool StartDir(string strDir)
        {
            // Invoke blocks until the reply comes and throws on a SOAP fault, an HTTP error or a
            // timeout, so false here means only that the server answered false.
            object[] results = this.Invoke("StartDir", new object[] { strDir });
            return (bool)results[0];
        }
    }
}

// Stand-in for the family server, which can't be had here. It answers, over SOAP on a loopback
// port, the one call that FamilyExplorer's web-service client makes: StartDir(folder) is true where
// that folder exists under the root folder it serves, false otherwise. It serves until it is stopped
// (Ctrl+C, or kill) and reads nothing from standard input, so it can run in the background.
//   mono FamilyServer.exe <port> <root folder>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace FamilyServer
{
    public static class Program
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Service = "http://tempuri.org/";

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1]);
            Console.WriteLine("Serving " + args[1] + " at http://127.0.0.1:" + args[0] + "/webservice.asmx until stopped (Ctrl+C, or kill).");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Answers requests on 127.0.0.1:port, on a background thread, until stopped.</summary>
        public static HttpListener Start(int port, string root)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try { Answer(listener.GetContext(), root); }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Answer(HttpListenerContext context, string root)
        {
            try
            {
                XElement call = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Element(Service + "StartDir");
                bool exists = Directory.Exists(Path.Combine(root, (string)call.Elements().First()));
                XElement answer = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                    new XElement(Soap + "Body", new XElement(Service + "StartDirResponse", new XElement(Service + "StartDirResult", exists))));
                byte[] body = Encoding.UTF8.GetBytes(answer.ToString(SaveOptions.DisableFormatting));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception)
            {
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }
}

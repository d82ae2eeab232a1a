// Stand-in for the ADSS signing/PKI server, which can't be had: a small HttpListener server on
// loopback that answers the requests of the client API in 001 by doing the real work with
// BouncyCastle and a test CA it creates at start (TestCa). No canned answers: every reply is
// computed from the request. Each job family registers its handlers in a file of its own
// (partial methods RegisterSigning, RegisterVerification, RegisterCertification).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace AdssServer
{
    /// <summary>One request read whole, and the reply being built for it.</summary>
    public class Exchange
    {
        public HttpListenerRequest Request;
        public string Path;
        public string ContentType = "";
        public byte[] Body;
        public int Status = 200;
        public string ReplyContentType = "text/xml";
        public byte[] Reply = new byte[0];
        public readonly Dictionary<string, string> ReplyHeaders = new Dictionary<string, string>();

        public string BodyText { get { return Encoding.UTF8.GetString(Body); } }
        public string Header(string name) { return Request.Headers[name]; }

        private XmlDocument m_soap;
        /// <summary>The first element inside the SOAP Body, or null when the body is no SOAP envelope.</summary>
        public XmlElement SoapPayload
        {
            get
            {
                if (m_soap == null)
                {
                    m_soap = new XmlDocument { PreserveWhitespace = true };
                    try { m_soap.LoadXml(BodyText); } catch (XmlException) { return null; }
                }
                XmlNodeList bodies = m_soap.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/");
                if (bodies.Count == 0) return null;
                foreach (XmlNode n in bodies[0].ChildNodes)
                    if (n is XmlElement) return (XmlElement)n;
                return null;
            }
        }

        public void ReplyBytes(byte[] body, string contentType) { Reply = body; ReplyContentType = contentType; }
        public void ReplyText(string body, string contentType) { ReplyBytes(Encoding.UTF8.GetBytes(body), contentType); }

        /// <summary>Wraps an XML payload in a SOAP 1.1 envelope.</summary>
        public void ReplySoap(string payloadXml)
        {
            ReplyText("<?xml version=\"1.0\" encoding=\"UTF-8\"?><SOAP:Envelope xmlns:SOAP=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP:Body>"
                + payloadXml + "</SOAP:Body></SOAP:Envelope>", "text/xml");
        }

        /// <summary>A SOAP fault; sent with HTTP 200, which is the only status the client parses.</summary>
        public void ReplySoapFault(string code, string message)
        {
            ReplySoap("<SOAP:Fault><faultcode>" + SecurityElementEscape(code) + "</faultcode><faultstring>"
                + SecurityElementEscape(message) + "</faultstring></SOAP:Fault>");
        }

        public static string SecurityElementEscape(string s) { return System.Security.SecurityElement.Escape(s ?? ""); }
    }

    public partial class AdssServer
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly List<Func<Exchange, bool>> m_handlers = new List<Func<Exchange, bool>>();
        public readonly TestCa Ca = new TestCa();
        public string Prefix { get; private set; }

        partial void RegisterSigning();
        partial void RegisterVerification();
        partial void RegisterCertification();

        public AdssServer(string prefix)
        {
            Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            m_listener.Prefixes.Add(Prefix);
            RegisterSigning();
            RegisterVerification();
            RegisterCertification();
        }

        /// <summary>Adds a handler; it returns true when it answered the exchange.</summary>
        public void Handle(Func<Exchange, bool> handler) { m_handlers.Add(handler); }

        public void Start()
        {
            m_listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Stop() { m_listener.Close(); }

        private void Loop()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = m_listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            Exchange ex = new Exchange { Request = ctx.Request, Path = ctx.Request.Url.AbsolutePath, ContentType = ctx.Request.ContentType ?? "" };
            try
            {
                MemoryStream ms = new MemoryStream();
                ctx.Request.InputStream.CopyTo(ms);
                ex.Body = ms.ToArray();
                bool handled = false;
                foreach (Func<Exchange, bool> h in m_handlers)
                    if (handled = h(ex)) break;
                if (!handled)
                {
                    if (ex.SoapPayload != null) ex.ReplySoapFault("SOAP:Client", "Unknown request: " + ex.SoapPayload.LocalName);
                    else { ex.Status = 400; ex.ReplyText("Unknown request", "text/plain"); }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                ex.ReplyHeaders.Clear();
                if (ex.SoapPayload != null) { ex.Status = 200; ex.ReplySoapFault("SOAP:Server", e.Message); }
                else { ex.Status = 500; ex.ReplyText(e.Message, "text/plain"); }
            }
            HttpListenerResponse rsp = ctx.Response;
            rsp.StatusCode = ex.Status;
            rsp.ContentType = ex.ReplyContentType;
            foreach (KeyValuePair<string, string> h in ex.ReplyHeaders) rsp.AddHeader(h.Key, h.Value);
            rsp.ContentLength64 = ex.Reply.Length;
            rsp.OutputStream.Write(ex.Reply, 0, ex.Reply.Length);
            rsp.Close();
        }

        public static void Main(string[] args)
        {
            AdssServer server = new AdssServer(args.Length > 0 ? args[0] : "http://localhost:8777/");
            server.Start();
            Console.WriteLine("ADSS stand-in listening on " + server.Prefix + " (test CA: " + server.Ca.CaCert.SubjectDN + ")");
            // the signer certificate (also the recipient for decryption) for callers that need it up front
            File.WriteAllBytes("signer.cer", server.Ca.SignerCert.GetEncoded());
            Console.WriteLine("Signer certificate (" + server.Ca.SignerCert.SubjectDN + ") written to " + Path.GetFullPath("signer.cer"));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

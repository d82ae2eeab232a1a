/*
 * Runs an ASP.NET application from a web folder behind a loopback HttpListener. Main creates the
 * application domain and gets a proxy to a GoSignHost that lives inside it, then hands each
 * incoming request to the thread pool. Serve flattens the request into plain arrays, calls Process
 * through the proxy, and copies the returned status, headers and bytes into the listener's
 * response. Process feeds those arrays to ASP.NET through a WorkerRequest and waits until the
 * request has ended, so each call returns a complete reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace GoSignExample
{
    /// <summary>
    /// Serves the web folder (web.config, bin/) through ASP.NET on a loopback port, as xsp4 would:
    /// Debian's mono-xsp4 4.2 does not start on Mono 6.8 (it needs TLS types Mono.Security no
    /// longer has). Usage: GoSignExample.exe PORT [WEB_FOLDER]; the folder defaults to the one
    /// above this program's bin/.
    /// </summary>
    public class GoSignHost : MarshalByRefObject
    {
        public static void Main(string[] args)
        {
            // A second argument wins; otherwise the parent of the bin folder is used, e.g. base
            // directory /srv/site/bin/ gives /srv/site once GetFullPath resolves the "..".
            string root = Path.GetFullPath(args.Length > 1 ? args[1]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            // The returned object lives in the new application domain rooted at the folder with
            // virtual path "/"; the cast works because GoSignHost derives from MarshalByRefObject,
            // so calls on it cross into that domain.
            GoSignHost host = (GoSignHost)ApplicationHost.CreateApplicationHost(typeof(GoSignHost), "/", root);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + args[0] + "/, root " + root);
            while (true)
            {
                // Blocks until a request arrives; the loop has no exit.
                HttpListenerContext context = listener.GetContext();
                // context is declared inside the loop, so each queued lambda captures its own;
                // requests run concurrently against the one shared host.
                ThreadPool.QueueUserWorkItem(_ => Serve(host, context));
            }
        }

        private static void Serve(GoSignHost host, HttpListenerContext context)
        {
            MemoryStream body = new MemoryStream();
            // The whole body is read up front, which is why WorkerRequest can report it as
            // entirely preloaded.
            context.Request.InputStream.CopyTo(body);
            List<string> headers = new List<string>();
            foreach (string name in context.Request.Headers.AllKeys)
            {
                headers.Add(name);
                headers.Add(context.Request.Headers[name]);
            }
            int status;
            string[] responseHeaders;
            // The leading '/' and '?' are stripped: /app/page.aspx?x=1 becomes page
            // "app/page.aspx" and query "x=1".
            byte[] reply = host.Process(context.Request.HttpMethod, context.Request.Url.AbsolutePath.TrimStart('/'),
                context.Request.Url.Query.TrimStart('?'), headers.ToArray(), body.ToArray(), out status, out responseHeaders);
            context.Response.StatusCode = status;
            for (int i = 0; i < responseHeaders.Length; i += 2)
            {
                // Content-Type goes through its property; headers the listener restricts for
                // responses are skipped rather than added.
                if (responseHeaders[i].Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    context.Response.ContentType = responseHeaders[i + 1];
                else if (!WebHeaderCollection.IsRestricted(responseHeaders[i], true))
                    context.Response.AddHeader(responseHeaders[i], responseHeaders[i + 1]);
            }
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            // Close ends the response and sends it to the client.
            context.Response.Close();
        }

        /// <summary>Runs one request through ASP.NET inside the web folder's application domain.</summary>
        public byte[] Process(string verb, string page, string query, string[] headers, byte[] body,
            out int status, out string[] responseHeaders)
        {
            // Runs inside the ASP.NET application domain.
            WorkerRequest request = new WorkerRequest(verb, page, query, headers, body);
            HttpRuntime.ProcessRequest(request);
            // ProcessRequest may return before the request finishes; EndOfRequest sets Done, after
            // which Status, ResponseHeaders and Output are final.
            request.Done.WaitOne();
            status = request.Status;
            responseHeaders = request.ResponseHeaders.ToArray();
            return request.Output.ToArray();
        }

        /// <summary>
        /// A null lease keeps the remoting proxy from expiring while Main holds it.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        private class WorkerRequest : SimpleWorkerRequest
        {
            private readonly string m_strVerb;
            private readonly string[] m_arrHeaders;
            private readonly byte[] m_arrBody;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public readonly MemoryStream Output = new MemoryStream();
            public readonly List<string> ResponseHeaders = new List<string>();
            /// <summary>
            /// Stays 200 when ASP.NET never calls SendStatus.
            /// </summary>
            public int Status = 200;

            public WorkerRequest(string verb, string page, string query, string[] headers, byte[] body)
                : base(page, query, TextWriter.Null)
            {
                m_strVerb = verb;
                m_arrHeaders = headers;
                m_arrBody = body;
            }

            public override string GetHttpVerbName() { return m_strVerb; }

            public override string GetUnknownRequestHeader(string name)
            {
                // Case-insensitive linear search over the name/value pairs; the first match wins,
                // and null means the header was absent.
                for (int i = 0; i < m_arrHeaders.Length; i += 2)
                    if (m_arrHeaders[i].Equals(name, StringComparison.OrdinalIgnoreCase)) return m_arrHeaders[i + 1];
                return null;
            }

            public override string GetKnownRequestHeader(int index) { return GetUnknownRequestHeader(GetKnownRequestHeaderName(index)); }
            public override byte[] GetPreloadedEntityBody() { return m_arrBody; }
            /// <summary>
            /// Tells ASP.NET the preloaded body is the whole body, so it asks for no more.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
            /// <summary>
            /// Known headers are turned into their names so all response headers end up in one
            /// alternating list.
            /// </summary>
            public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }
            public override void SendUnknownResponseHeader(string name, string value) { ResponseHeaders.Add(name); ResponseHeaders.Add(value); }
            public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }
            public override void EndOfRequest() { Done.Set(); }
        }
    }
}

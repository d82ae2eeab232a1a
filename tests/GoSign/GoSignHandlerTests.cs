/*
 * Tests the GoSign example handler by running its host as a separate mono process and posting
 * GoSign protocol messages to it. GoSignHostFixture finds the example folder relative to this
 * source file, picks a free loopback port, starts the host in a private temporary directory and
 * waits until the port accepts connections. Post sends a request and an optional document as
 * multipart and parses the reply. The handler tests cover hashing, workflow retrieval and an
 * unknown workflow, while GoSignProtocolTests checks CompareTo without any host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Com.Dallanix.ADSS.Client.API.GoSign.Protocol;
using Com.Dallanix.ADSS.Client.API.Multipart;
using Xunit;

namespace GoSignTests
{
    /// <summary>
    /// The example web folder Com.Dallanix.ADSS.Client.API/gosign-example (built into its bin/ by
    /// GoSignExample.csproj) served by its host on a free loopback port, one per test class.
    /// </summary>
    public sealed class GoSignHostFixture : IDisposable
    {
        public readonly string Root;
        public readonly string Url;
        /// <summary>
        /// A unique temporary working directory for the host process, removed again in Dispose.
        /// </summary>
        private readonly string m_strWorkDir = Path.Combine(Path.GetTempPath(), "gosign-" + Guid.NewGuid().ToString("N"));
        private readonly Process m_objHost;

        public GoSignHostFixture()
        {
            // Goes two directories up from the folder of this source file as recorded at compile
            // time, so the tests need the source tree still in place.
            Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourceFile()), "../../Com.Dallanix.ADSS.Client.API/gosign-example"));
            // Binding port 0 lets the system pick a free port, which is released at once for the
            // host to bind.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/gosign";
            Directory.CreateDirectory(m_strWorkDir);
            // The arguments are the quoted path of the built executable, the port and the quoted
            // web root.
            m_objHost = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Root, "bin", "GoSignExample.exe") + "\" " + port + " \"" + Root + "\"")
                { UseShellExecute = false, WorkingDirectory = m_strWorkDir });
            // Tries a TCP connection every 200 ms and returns on the first success. It gives up
            // after 60 seconds or as soon as the host process has exited.
            for (DateTime end = DateTime.Now.AddSeconds(60); ; Thread.Sleep(200))
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { if (DateTime.Now > end || m_objHost.HasExited) throw new TimeoutException("GoSign host did not start"); }
            }
        }

        /// <summary>
        /// CallerFilePath fills the parameter with this file's path at compile time.
        /// </summary>
        private static string SourceFile([CallerFilePath] string a_strPath = null) { return a_strPath; }

        /// <summary>Posts the request (and document) as the multipart message the handler reads.</summary>
        public GoSignResponse Post(GoSignRequest a_objRequest, byte[] a_arrDocument, out byte[] a_arrReplyDocument)
        {
            HttpWebRequest http = (HttpWebRequest)WebRequest.Create(Url);
            http.Method = "POST";
            // One connection carries both the multipart request and the reply that is parsed from
            // it.
            using (WebRequestHttpConnection conn = new WebRequestHttpConnection(http, null))
            {
                HttpMultipartComposer composer = new HttpMultipartComposer(conn);
                // The request XML goes as the GoSignRequest part, and a Document part is sent only
                // when a document is given.
                composer.SetParameter("GoSignRequest", "gosign_request.xml", Encoding.UTF8.GetBytes(a_objRequest.ToXML().OuterXml));
                if (a_arrDocument != null) composer.SetParameter("Document", "Document", a_arrDocument);
                composer.Send();
                HttpMultipartParser parser = new HttpMultipartParser(conn);
                GoSignResponse response = new GoSignResponse(null);
                // The reply's GoSignResponse part holds the response XML, and its Document part
                // holds any returned file.
                response.Parse(parser.GetData("GoSignResponse"));
                a_arrReplyDocument = parser.GetData("Document");
                return response;
            }
        }

        public void Dispose()
        {
            // Killing the host and waiting for it lets the process release the working directory
            // before the delete; a failed delete is ignored.
            m_objHost.Kill();
            m_objHost.WaitForExit();
            try { Directory.Delete(m_strWorkDir, true); } catch (IOException) { }
        }
    }

    public class GoSignHandlerTests : IClassFixture<GoSignHostFixture>
    {
        private readonly GoSignHostFixture m_objHost;
        public GoSignHandlerTests(GoSignHostFixture a_objHost) { m_objHost = a_objHost; }

        private static GoSignRequest Request(string a_strType, string a_strWorkFlowId)
        {
            GoSignRequest request = new GoSignRequest(a_strType, a_strWorkFlowId);
            // The request ID is "r-" plus the type, so a hashing request gets the ID "r-hashing"
            // that the hashing test checks.
            request.SetRequestId("r-" + a_strType);
            return request;
        }

        [Fact]
        public void HashingRequestReturnsTheHashOfTheDocument()
        {
            byte[] document = Encoding.UTF8.GetBytes("document to hash");
            byte[] reply;
            GoSignResponse response = m_objHost.Post(Request(GoSignRequest.REQUEST_TYPE_HASHING, "hash-1"), document, out reply);
            Assert.Equal(GoSignResponse.SUCCESS, response.GetResultMajor());
            Assert.Equal("r-hashing", response.GetRequestId());
            // The hash item must equal SHA-256 of exactly the bytes that were sent.
            using (SHA256 sha = SHA256.Create())
                Assert.Equal(sha.ComputeHash(document), ((ResponseItem)response.GetResponseItems()[ResponseItem.HASH]).GetHash());
        }

        [Fact]
        public void WorkflowRequestReturnsTheWorkflowFile()
        {
            byte[] reply;
            // A workflow request carries neither a workflow ID nor a document.
            GoSignResponse response = m_objHost.Post(Request(GoSignRequest.REQUEST_TYPE_WORKFLOW, null), null, out reply);
            Assert.Equal(GoSignResponse.SUCCESS, response.GetResultMajor());
            // The returned document must equal WorkFlow.xml from the example folder, byte for
            // byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(m_objHost.Root, "WorkFlow.xml")), reply);
        }

        [Fact]
        public void UnknownWorkflowFails()
        {
            byte[] reply;
            GoSignResponse response = m_objHost.Post(Request(GoSignRequest.REQUEST_TYPE_HASHING, "no-such-workflow"), new byte[] { 1 }, out reply);
            Assert.Equal(GoSignResponse.FAILED, response.GetResultMajor());
            // The exact message text is compared.
            Assert.Equal("Workflow configuration is not available, so required operation can't be performed", response.GetResultMessage());
        }

    }

    public class GoSignProtocolTests
    {
        /// <summary>
        /// Subclasses with no members, used only to pass subclass instances to CompareTo.
        /// </summary>
        private class OwnField : BlankField { }
        private class OwnContact : Contact { }

        /// <summary>The type checks of CompareTo accept subclasses (they were written backwards).</summary>
        [Fact]
        public void CompareToAcceptsSubclasses()
        {
            BlankField field = new BlankField();
            field.SetOrder(2);
            OwnField first = new OwnField();
            first.SetOrder(1);
            // Order 2 compared with order 1 is greater, giving 1.
            Assert.Equal(1, field.CompareTo(first));
            Contact contact = new Contact();
            contact.SetName("Alice");
            OwnContact same = new OwnContact();
            same.SetName("Alice");
            // Contacts with the same name must compare equal across the subclass boundary.
            Assert.Equal(0, contact.CompareTo(same));
        }
    }
}

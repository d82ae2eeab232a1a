using System;
using System.Net;
using System.Net.Sockets;

namespace AdssServer.Tests
{
    // The ADSS stand-in (stubs/AdssServer) started in-process on a free loopback port, shared by
    // the tests of a class (IClassFixture<ServerFixture>).
    public class ServerFixture : IDisposable
    {
        public readonly AdssServer Server;
        public readonly string BaseUrl;

        public ServerFixture()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://localhost:" + port + "/";
            Server = new AdssServer(BaseUrl);
            Server.Start();
        }

        /// <summary>The URL of a path on the stand-in, e.g. Url("adss/signing/dss").</summary>
        public string Url(string path) { return BaseUrl + path.TrimStart('/'); }

        public void Dispose() { Server.Stop(); }
    }
}

/*
 * Each fixture gets a unique temporary root, starts the task-signing service host on a free
 * loopback port, and parses arguments that point the program at that host. Resolver builds the
 * program's container from those arguments. WaitFor lets tests poll for results, and Dispose
 * closes the host and removes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.IoC;
using ZalmeVel.Dss.Desktop.Sbr.Shared.YouSignSbrArgument;

namespace ZalmeVelAutomatic
{
    /// <summary>
    /// The task-signing stand-in on 127.0.0.1 with a free port, serving the documents folder and
    /// storing uploads in the store folder, and the program's container with arguments pointing at it.
    /// </summary>
    public sealed class TaskSigningServiceFixture : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so concurrent fixtures never share a
        /// folder.
        /// </summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "zva-" + Guid.NewGuid().ToString("N"));
        public string Documents => Path.Combine(Root, "documents");
        public string Store => Path.Combine(Root, "store");
        public YouSignSbrArguments Arguments { get; }
        private readonly ServiceHost _host;

        public TaskSigningServiceFixture()
        {
            Directory.CreateDirectory(Documents);
            // Binding port 0 makes the system choose a free port; the listener is stopped at once
            // so the service host can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _host = TaskSigningServiceStandIn.TaskSigningService.Start(port, Documents, Store);
            // Tests rely on these values: UserId 12, ExternalId 34 and the token first-token.
            Arguments = YouSignSbrArguments.Parse(new[] { "UserId=12", "UserToken=first-token", "ExternalId=34", "DocumentsToSign=1,2",
                $"DSUrl=http://127.0.0.1:{port}/TaskSigningService.svc", "Policy=NBA" });
        }

        public Resolver Resolver() => Registrations.Build(Arguments);

        public static void WaitFor(Func<bool> condition, int seconds = 60)
        {
            // Polls every 50 ms until the condition holds, throwing TimeoutException once the
            // deadline passes; the default allows 60 seconds.
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) throw new TimeoutException();
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            _host.Close();
            // An IOException during cleanup, such as a file still held open, is ignored so it
            // cannot fail a finished test.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}

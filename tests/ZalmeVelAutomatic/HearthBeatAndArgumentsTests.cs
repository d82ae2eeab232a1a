/*
 * Checks two things the automatic flow depends on: the heartbeat timer and the command-line
 * argument parser. The heartbeat test builds the timer from the container with a one-second
 * interval and warms up the service client. It then shows the token unchanged after half a second
 * but replaced within ten, so the interval is read as seconds. The argument test parses key=value
 * pairs into typed properties and URL helpers, and expects a key without a value to be rejected.
 */
using System;
using System.Threading;
using Xunit;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Shared.YouSignSbrArgument;

namespace ZalmeVelAutomatic
{
    [Collection(nameof(TaskSigningServiceFixture))]
    public class HearthBeatAndArgumentsTests
    {
        [Fact]
        public void HeartbeatRefreshesTheTokenAfterItsIntervalInSeconds()
        {
            using (var service = new TaskSigningServiceFixture())
            {
                // OneSecond replaces only the settings, so the timer still talks to the fixture's
                // service.
                var resolver = service.Resolver().Singleton<IApplicationSettings>(r => new OneSecond());
                var timer = resolver.Get<IHearthBeatTimer>();
                // A first call readies the client, so a refresh takes only a few milliseconds.
                resolver.Get<IServiceClientFactory>().BuildTaskSigningService().UpdateToken(12, "warm-up");

                timer.StartHeartBeat();
                try
                {
                    // Read as milliseconds, one second would have refreshed the token many times by now.
                    Thread.Sleep(500);
                    // first-token is the UserToken from the fixture's arguments, so it is
                    // unchanged until the first heartbeat.
                    Assert.Equal("first-token", service.Arguments.UserToken);
                    // The ten-second limit leaves room for the one-second interval plus the
                    // service round trip.
                    TaskSigningServiceFixture.WaitFor(() => service.Arguments.UserToken != "first-token", 10);
                    Assert.True(service.Arguments.UserToken.Length >= 3);
                }
                finally
                {
                    // The timer is stopped in finally, so it is not left firing at the service
                    // host that Dispose closes.
                    timer.StopHeartBeat();
                }
            }
        }

        [Fact]
        public void ArgumentsFillTheirPropertiesAndValues()
        {
            // UserToken=abc=def shows that only the first '=' separates key from value, leaving
            // abc=def as the token; DocumentsToSign=3,4 becomes the list 3, 4.
            var arguments = YouSignSbrArguments.Parse(new[] { "UserId=5", "UserToken=abc=def", "ExternalId=9", "DocumentsToSign=3,4",
                "DSUrl=http://127.0.0.1:1/TaskSigningService.svc", "UseDallanixDSS=True", "DallanixDSSUrl=http://localhost:2/" });

            Assert.Equal(new object[] { 5, "abc=def", 9, 3, 4 }, new object[] { arguments.UserId, arguments.UserToken, arguments.ExternalId, arguments.DocumentsToSign[0], arguments.DocumentsToSign[1] });
            Assert.Equal("http://127.0.0.1:1/TaskSigningService.svc", arguments.DigitalServicesSUrl());
            Assert.True(arguments.DallanixDSSRequested());
            // No Policy argument is given, so SigningPolicy returns an empty string rather than
            // null.
            Assert.Equal(string.Empty, arguments.SigningPolicy());
            // A bare UserId with no '=' and no value is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => YouSignSbrArguments.Parse(new[] { "UserId" }));
        }

        private class OneSecond : IApplicationSettings
        {
            public int HeartbeatTimeSeconds => 1;
            public string TempDirectory => null;
            public void ClearTempDirectory() { }
        }
    }
}

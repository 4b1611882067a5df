using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Syteto.SQLTester.Stubs;
using Syteto.SQLTester.Support;
using Xunit;

namespace Syteto.SQLTester.Tests
{
    public class CheckUpdateTests
    {
        [Fact]
        public void UpdateCheckReportsTheNewerVersionTheServiceOffers()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using (new UpdateServer(port, "2", "99.0.0.0"))
            {
                Environment.SetEnvironmentVariable("SQLTESTER_UPDATE_URL", string.Format("http://127.0.0.1:{0}/WSupport/CheckUpdate.rq", port));
                var completed = new ManualResetEventSlim();
                CheckUpdate.OnCheckCompleted += (s, e) => completed.Set();

                CheckUpdate.CheckForVersionUpdate();

                Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
                Assert.True(CheckUpdate.IsNewerVersionAvaliable);
                Assert.Equal("99.0.0.0", CheckUpdate.NewerVersion);
            }
        }

        [Fact]
        public void VersionsCompareTermByTermAsNumbers()
        {
            Assert.True(CheckUpdate.IsVersionNever("1.10", "1.9"));
            Assert.False(CheckUpdate.IsVersionNever("1.9", "1.10"));
            Assert.True(CheckUpdate.IsVersionNever("2.0", "1.9.9.9"));
            Assert.False(CheckUpdate.IsVersionNever("1.0.0.0", "1.0.0.0"));
            Assert.False(CheckUpdate.IsVersionNever("1.0.0.5", "1.0"));
            Assert.False(CheckUpdate.IsVersionNever("", "1.0"));
            Assert.False(CheckUpdate.IsVersionNever("1.0", null));
        }
    }
}

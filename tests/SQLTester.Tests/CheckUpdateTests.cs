/*
 * Tests the update check. One test runs end to end against a local UpdateServer. The others
 * exercise the JSON object, the URL codec and version comparison directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Syteto.SQLTester.Stubs;
using Syteto.SQLTester.Support;
using Syteto.SQLTester.Support.Comm;
using Xunit;

namespace Syteto.SQLTester.Tests
{
    public class CheckUpdateTests
    {
        [Fact]
        public void UpdateCheckReportsTheNewerVersionTheServiceOffers()
        {
            // Binding port 0 lets the OS choose a free port. It is read and then released so
            // UpdateServer can bind to it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // UpdateServer answers with a version only when the posted productID is "2"; otherwise
            // it returns an empty object. So the test passes only if CheckUpdate posts that id.
            using (new UpdateServer(port, "2", "99.0.0.0"))
            {
                Environment.SetEnvironmentVariable("SQLTESTER_UPDATE_URL", string.Format("http://127.0.0.1:{0}/WSupport/CheckUpdate.rq", port));
                var completed = new ManualResetEventSlim();
                // The check reports back through an event, so the test waits on a signal instead
                // of reading the results straight away.
                CheckUpdate.OnCheckCompleted += (s, e) => completed.Set();

                CheckUpdate.CheckForVersionUpdate();

                // The 30-second limit makes a lost answer fail the test instead of hanging the
                // run.
                Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
                Assert.True(CheckUpdate.IsNewerVersionAvailable);
                Assert.Equal("99.0.0.0", CheckUpdate.NewerVersion);
            }
        }

        [Fact]
        public void PrettyPrintedAnswersParseAndWriteBackUnderAnyCulture()
        {
            var saved = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so parsing 1.5 and writing it back here proves
            // both directions ignore the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var json = new JSONObject("{\n  \"Ok\": true\n, \"Size\": 5000000000 ,\n  \"Rate\": 1.5\n,"
                    + " \"Text\": \"a\\nb\\u0009c\", \"Query\": \"a+b%26c\", \"Empty\": {}\n}");
                Assert.True(json.ValBool("Ok"));
                Assert.Equal(5000000000L, json["Size"].Long);
                Assert.Equal(1.5, json.ValDouble("Rate"));
                Assert.Equal("a\nb\tc", json["Text"].StrNonDecoded);
                // StrNonDecoded resolves only JSON escapes. ValStr also URL-decodes, turning "+"
                // into a space and "%26" into "&".
                Assert.Equal("a b&c", json.ValStr("Query"));
                Assert.Equal("{}", json["Empty"].ToString());
                Assert.Equal(json.ToString(), new JSONObject(json.ToString()).ToString());
                // Space becomes "+", while "&", "=" and "+" become percent escapes, so the value
                // decodes back unchanged.
                Assert.Equal("a+b%26c%3Dd%2Be", Codec.URLEncode("a b&c=d+e"));
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void UpdateKeepsArraysAndStringsAndMissingListsReadAsNull()
        {
            var target = new JSONObject("{\"List\":[1],\"Query\":\"x\"}");
            // The array is replaced as a whole: [1] becomes [2,3], so index 1 holds 3. The string
            // is replaced too, and it decodes to "a+b".
            target.Update(new JSONObject("{\"List\":[2,3],\"Query\":\"a%2Bb\"}"));
            Assert.Equal(3, target["List"][1].Int);
            Assert.Equal("a+b", target.ValStr("Query"));

            target.Add("Names", (IEnumerable<string>)null);
            Assert.Null(target.ValStr("Names"));
        }

        [Fact]
        public void VersionsCompareTermByTermAsNumbers()
        {
            Assert.True(CheckUpdate.IsVersionNewer("1.10", "1.9"));
            Assert.False(CheckUpdate.IsVersionNewer("1.9", "1.10"));
            Assert.True(CheckUpdate.IsVersionNewer("2.0", "1.9.9.9"));
            Assert.False(CheckUpdate.IsVersionNewer("1.0.0.0", "1.0.0.0"));
            Assert.True(CheckUpdate.IsVersionNewer("1.0.0.5", "1.0"));
            Assert.False(CheckUpdate.IsVersionNewer("", "1.0"));
            Assert.False(CheckUpdate.IsVersionNewer("1.0", null));
        }
    }
}

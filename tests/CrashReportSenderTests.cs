/*
 * Drives CrashReportSender against a DrDumpServer on a local port and inspects the reports that
 * server stores. The server is static, so every test shares it and its Reports list. Each test
 * therefore reads the newest entry, or counts entries added since it began. xUnit builds a new
 * instance per test, so the constructor repoints DRDUMP_SERVICE_URL at the server before each one.
 * This undoes the unreachable address set by the last test.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DrDumpStandIn;
using Xunit;

namespace CrashReporterDotNET.Tests
{
    public class CrashReportSenderTests
    {
        const string Address = "http://127.0.0.1:5081/";
        /// <summary>
        /// Port 5081 avoids the server's default of 5080 when run standalone.
        /// </summary>
        static readonly DrDumpServer Server = new DrDumpServer(Address);
        readonly ReportCrash _crash = new ReportCrash { Exception = new Exception("secret"), DeveloperMessage = "dev", CrashLogContents = "crash" };

        public CrashReportSenderTests()
        {
            Environment.SetEnvironmentVariable("DRDUMP_SERVICE_URL", Address);
        }

        [Fact]
        public void AnonymousReportIsSentAtCreationOnlyWhenSettingsAskForIt()
        {
            var count = Server.Reports.Count;
            new CrashReportSender(_crash);
            _crash.DoctorDumpSettings = new DoctorDumpSettings { SendAnonymousReportSilently = true };
            new CrashReportSender(_crash);
            // The first sender has no settings, so it must post nothing. The second must post
            // within five seconds. The pause then gives any extra report time to arrive before the
            // count is checked for exactly one.
            Assert.True(SpinWait.SpinUntil(() => Server.Reports.Count > count, 5000));
            Thread.Sleep(200);
            Assert.Equal(count + 1, Server.Reports.Count);
            // The exception message "secret" must not appear in any field of the anonymous report.
            Assert.DoesNotContain("secret", string.Join(" ", Server.Reports[count].Values));
        }

        [Fact]
        public void SendFullReportSendsTheCrashLogOnceAndReturnsWhenSent()
        {
            var sender = new CrashReportSender(_crash);
            sender.SendFullReport("comment");
            var report = Server.Reports[Server.Reports.Count - 1];
            // The expected extraData is the developer message, a blank line, a "CRASH LOG:" header
            // and the crash log, all joined by CRLF.
            Assert.Equal("dev\r\n\r\nCRASH LOG:\r\ncrash", report["extraData"]);
            Assert.Equal("comment", report["userComments"]);

            sender.SendFullReport("again");
            // The report dictionary is the one the server updates in place, so a second send would
            // show here as changed comments.
            Assert.Equal("comment", report["userComments"]);
        }

        /// <summary>
        /// A non-empty full log replaces the crash log in extraData, and an empty one falls back to
        /// it.
        /// </summary>
        [Theory]
        [InlineData("full", "FULL LOG:\r\nfull")]
        [InlineData("", "CRASH LOG:\r\ncrash")]
        public void SendFullReportAsyncSendsTheScreenshotAndTheFullLogElseTheCrashLog(string fullLog, string log)
        {
            _crash.ScreenShot = Path.GetTempFileName();
            File.WriteAllBytes(_crash.ScreenShot, new byte[] { 1, 2, 250 });
            _crash.FullLogContents = fullLog;
            var sender = new CrashReportSender(_crash);
            using (var sent = new ManualResetEvent(false))
            {
                sender.SendAdditionalDataCompleted += (s, e) => sent.Set();
                sender.SendFullReportAsync("comment", "me@example.com", true, true);
                Assert.True(sent.WaitOne(5000));
            }
            var report = Server.Reports[Server.Reports.Count - 1];
            // Bytes 01 02 FA regroup into the 6-bit values 0, 16, 11 and 58, which base64 writes
            // as "AQL6".
            Assert.Equal("AQL6", report["screenShot"]);
            Assert.Equal("dev\r\n\r\n" + log, report["extraData"]);
            Assert.Equal("me@example.com", report["email"]);
        }

        [Fact]
        public async Task SendFullReportEndsWithAnErrorWhenTheServiceIsUnreachable()
        {
            // Nothing is expected to listen on port 1, so the post fails and the completion event
            // must carry the error.
            Environment.SetEnvironmentVariable("DRDUMP_SERVICE_URL", "http://127.0.0.1:1/");
            var sender = new CrashReportSender(_crash);
            Exception error = null;
            sender.SendAdditionalDataCompleted += (s, e) => error = e.Error;
            var send = Task.Run(() => sender.SendFullReport("comment"));
            // The ten-second delay checks that SendFullReport returns after the failure instead of
            // hanging.
            Assert.Same(send, await Task.WhenAny(send, Task.Delay(10000)));
            Assert.NotNull(error);
        }
    }
}

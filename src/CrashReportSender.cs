/*
 * Sends crash reports through a DrDumpService: an anonymous report can start at construction, and
 * the full report data is attached later. The service is created only when first needed, and its
 * completion event is re-raised as SendAdditionalDataCompleted. SendFullReport blocks until the
 * service signals completion, while SendFullReportAsync only starts the send. HasSentFullReport
 * makes later full-report calls return early.
 */
using System.IO;
using System.Threading;
using CrashReporterDotNET.DrDump;

namespace CrashReporterDotNET
{
    public class CrashReportSender
    {
        readonly ReportCrash _reportCrash;
        DrDumpService _doctorDumpService;

        public bool HasSentFullReport { get; private set; }

        public event DrDumpService.SendRequestCompletedEventHandler SendAdditionalDataCompleted;

        public CrashReportSender(ReportCrash reportCrash)
        {
            _reportCrash = reportCrash;

            // Without settings, or with silent sending off, no service is created here; the send
            // methods create it on first use.
            if (_reportCrash.DoctorDumpSettings == null || !_reportCrash.DoctorDumpSettings.SendAnonymousReportSilently)
                return;

            InitialiseAndSendAnonymousReport();
        }

        void InitialiseAndSendAnonymousReport()
        {
            _doctorDumpService = new DrDumpService();
            // Forwarding lets outside code observe every completed request the service reports.
            _doctorDumpService.SendRequestCompleted += (sender, args) => 
                    SendAdditionalDataCompleted?.Invoke(sender, args);

            _doctorDumpService.SendAnonymousReportAsync(
                _reportCrash.Exception, 
                _reportCrash.ToEmail, 
                _reportCrash.DoctorDumpSettings?.ApplicationID);
        }

        public void SendFullReport(string userMessage)
        {
            if (HasSentFullReport)
                return;

            using (var manualResetEvent = new ManualResetEvent(false))
            {
                // A named local handler lets the same delegate be detached after the wait.
                void AdditionalDataSent(object sender, DrDumpService.SendRequestCompletedEventArgs args)
                {
                    manualResetEvent.Set();
                }

                if (_doctorDumpService == null)
                    InitialiseAndSendAnonymousReport();

                _doctorDumpService.SendRequestCompleted += AdditionalDataSent;

                SendFullReportAsync(userMessage, "", false, false);

                // Waits with no timeout until the service raises SendRequestCompleted.
                manualResetEvent.WaitOne();

                _doctorDumpService.SendRequestCompleted -= AdditionalDataSent;
            }
        }

        public void SendFullReportAsync(string userMessage, string email, bool includeScreenshot,
            bool includeFullLog)
        {
            if (HasSentFullReport)
                return;

            // The flag is set before any reads or sends, so a repeated call returns early even if
            // this one throws.
            HasSentFullReport = true;

            byte[] screenShot = null;
            if (includeScreenshot && File.Exists(_reportCrash.ScreenShot))
                screenShot = File.ReadAllBytes(_reportCrash.ScreenShot);

            if (_doctorDumpService == null)
                InitialiseAndSendAnonymousReport();

            // A developer message "Note" yields "Note\r\n\r\nCRASH LOG:\r\n" followed by the log;
            // an empty one yields only the log section.
            var extraData = _reportCrash.DeveloperMessage ?? "";
            if (extraData.Length > 0)
                extraData += "\r\n\r\n";

            // The full log is used only when requested and non-empty; otherwise the crash log is
            // sent.
            if (includeFullLog && !string.IsNullOrEmpty(_reportCrash.FullLogContents))
                extraData += "FULL LOG:\r\n" + _reportCrash.FullLogContents;
            else
                extraData += "CRASH LOG:\r\n" + _reportCrash.CrashLogContents;

            _doctorDumpService.SendAdditionalDataAsync(
                reportOwner: null,
                extraData: extraData,
                emailAddress: email,
                userComments: userMessage,
                screenShot: screenShot);
        }
    }
}

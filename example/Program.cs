/*
 * Forces a crash inside TaskHelper.StartAndWait, catches it, prints the short OS name and DPI
 * scale, and reports it through CrashReportSender. The arguments are, in order: a user comment, an
 * email address, a screenshot file path and a full log file path. With fewer than four arguments,
 * the run is silent: an anonymous report is sent, no screenshot or full log is attached, and
 * SendFullReport runs synchronously. With four or more, SendFullReportAsync runs instead. Both
 * branches then block until SendAdditionalDataCompleted prints the reply or the error.
 */
using System;
using System.IO;
using System.Threading;
using CrashReporterDotNET;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            try
            {
                TaskHelper.StartAndWait(() => throw new InvalidOperationException("Example crash"));
            }
            catch (Exception exception)
            {
                Console.WriteLine(WindowsHelper.GetOSName(true) + ", DPI scale " + DpiHelper.GetDpiScaleFactor());
                // Four arguments are needed before args[2] and args[3] can be read.
                var silent = args.Length < 4;
                var sender = new CrashReportSender(new ReportCrash
                {
                    Exception = exception,
                    ToEmail = "developer@example.com",
                    DoctorDumpSettings = new DoctorDumpSettings
                    {
                        ApplicationID = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"),
                        SendAnonymousReportSilently = silent
                    },
                    DeveloperMessage = "Reported by the example",
                    CrashLogContents = exception.ToString(),
                    ScreenShot = silent ? null : args[2],
                    FullLogContents = silent ? null : File.ReadAllText(args[3])
                });

                var sent = new ManualResetEvent(false);
                sender.SendAdditionalDataCompleted += (s, e) =>
                {
                    Console.WriteLine(e.Error != null ? e.Error.Message : e.Result);
                    sent.Set();
                };
                if (silent)
                    sender.SendFullReport(args[0]);
                else
                    sender.SendFullReportAsync(args[0], args[1], true, true);
                // Without this wait, Main could return before the completion handler had printed
                // anything.
                sent.WaitOne();
            }
        }
    }
}

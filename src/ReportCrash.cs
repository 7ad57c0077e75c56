/*
 * One crash to report: the exception and developer message, the crash and full log texts, a
 * screenshot file path, and DrDump settings.
 */
using System;

namespace CrashReporterDotNET
{
    public class ReportCrash
    {
        public Exception Exception { get; set; }
        public string ToEmail { get; set; }
        public DoctorDumpSettings DoctorDumpSettings { get; set; }
        public string DeveloperMessage { get; set; }
        public string ScreenShot { get; set; }
        public string CrashLogContents { get; set; }
        public string FullLogContents { get; set; }
    }
}

/*
 * DrDump options: the application ID, and whether creating a sender posts an anonymous report
 * silently.
 */
using System;

namespace CrashReporterDotNET
{
    public class DoctorDumpSettings
    {
        public Guid ApplicationID { get; set; }
        public bool SendAnonymousReportSilently { get; set; }
    }
}

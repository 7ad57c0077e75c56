/*
 * Builds the Windows name from the WMI Win32_OperatingSystem caption plus an x64 or x86 suffix. It
 * caches the name and can cut it to its leading words. The query runs through
 * TaskHelper.StartAndWait, and an empty result is reported as Unknown.
 */
using System;
using System.Linq;
using System.Management;

namespace CrashReporterDotNET
{
    public static class WindowsHelper
    {
        /// <summary>
        /// Version that Windows is running on
        /// </summary>
        private static string _OSName = "";
        private static string _fullOSName = "";
        public static string GetOSName(bool wytnijWersje = false)
        {
            // The full name is cached, and each call cuts the form it asks for from it.
            _OSName = _fullOSName;
            TaskHelper.StartAndWait(() =>
            {
                try
                {
                    // WMI is queried only while nothing is cached, and an Unknown result is cached
                    // too.
                    if (_OSName == "")
                    {
                        var caption = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem")
                             .Get()
                             .OfType<ManagementObject>()
                             .Select(x => x.GetPropertyValue("Caption")).First();
                        _fullOSName = _OSName = caption != null ? caption.ToString() + GetOSBitness() : "Unknown";
                    }
                    if (wytnijWersje)
                    {
                        if (_OSName != "")
                        {
                            _OSName = _OSName.Replace("Microsoft ", "");
                            var parts = _OSName.Split(' ').ToList();
                            // Keeps two words, or three for Server, e.g. Windows 10 Pro x64
                            // becomes Windows 10.
                            int index = 2;
                            if (_OSName.Contains("Server"))
                            {
                                index = 3;
                            }
                            // With fewer words than index, the count is negative and RemoveRange
                            // throws. The catch then leaves the name with only Microsoft removed.
                            parts.RemoveRange(index, parts.Count - index);
                            _OSName = string.Join(" ", parts);
                        }
                    }
                }
                catch
                {
                    //swallow
                }
            });
            if (_OSName == "")
            {
                _OSName = "Unknown";
            }
            return _OSName;
        }

        private static string GetOSBitness()
        {
            if (Environment.Is64BitOperatingSystem)
            {
                return " x64";
            }
            return " x86";
        }
    }
}

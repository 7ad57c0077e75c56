/*
 * Checks the helpers against values worked out here. The OS name is compared with PRETTY_NAME from
 * /etc/os-release, so this test needs a system that has that file. The DPI factor is compared with
 * what GDI+ reports for the screen. TaskHelper must run the action and rethrow its exception.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace CrashReporterDotNET.Tests
{
    public class HelperTests
    {
        [Fact]
        public void GetOSNameGivesTheFormItAsksFor()
        {
            var caption = File.ReadLines("/etc/os-release").First(l => l.StartsWith("PRETTY_NAME=")).Substring(12).Trim('"');
            // The short name is the first two words, so "Debian GNU/Linux 12 (bookworm)" gives
            // "Debian GNU/Linux".
            var shortName = string.Join(" ", caption.Split(' ').Take(2));
            Assert.Equal(shortName, WindowsHelper.GetOSName(true));
            Assert.Equal(caption + (Environment.Is64BitOperatingSystem ? " x64" : " x86"), WindowsHelper.GetOSName());
            // Asking again after the full form checks that the earlier call did not change the
            // short answer.
            Assert.Equal(shortName, WindowsHelper.GetOSName(true));
        }

        [Fact]
        public void GetDpiScaleFactorIsTheScreensDpiOver96()
        {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                Assert.Equal(graphics.DpiX / 96f, DpiHelper.GetDpiScaleFactor());
        }

        [Fact]
        public void StartAndWaitRunsTheActionAndRethrowsItsException()
        {
            var ran = false;
            TaskHelper.StartAndWait(() => ran = true);
            Assert.True(ran);
            Assert.Throws<InvalidOperationException>(() => TaskHelper.StartAndWait(() => throw new InvalidOperationException()));
        }
    }
}

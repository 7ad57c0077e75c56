/*
 * Turns the screen's horizontal DPI into a scale factor against 96 DPI, falling back to 1 on zero
 * DPI or any failure.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CrashReporterDotNET
{
    public class DpiHelper 
    {
        ///DPI 96 -> 100% scaling, DPI 120 -> 125%, DPI 144 -> 150%, DPI 192 -> 200, etc
        public static float GetDpiScaleFactor()
        {
            try
            {
                float dpix;
                using (var g = Graphics.FromHwnd(IntPtr.Zero)) //or use from any control\form
                {
                    dpix = g.DpiX;
                }
                if (dpix == 0) return 1f;
                // Example: 120 DPI gives 120 / 96 = 1.25.
                return dpix / 96f;
            }
            catch
            {
                return 1;
            }
        }
    }
}

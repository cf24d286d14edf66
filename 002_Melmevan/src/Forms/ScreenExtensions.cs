/*
 * Reads a monitor's DPI through Win32. GetDpi takes the monitor under a point just inside the
 * screen's top-left corner, falling back to the nearest monitor, and asks Shcore for its DPI.
 * GetScale turns the effective horizontal DPI into a scale where 96 DPI is 1.0.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// Screen拡張メソッド用静的クラス
    /// </summary>
    public static class ScreenExtensions
    {
        [DllImport("User32.dll")]
        private static extern IntPtr MonitorFromPoint([In] System.Drawing.Point pt, [In] uint dwFlags);

        [DllImport("Shcore.dll")]
        private static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

        /// <summary>
        /// モニターごとに設定されているDPI値を取得する
        /// </summary>
        /// <param name="screen">対象モニタ</param>
        /// <param name="dpiType">取得するDPIの種類</param>
        /// <param name="dpiX">X方向のDPI</param>
        /// <param name="dpiY">Y方向のDPI</param>
        public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
        {
            var pnt = new Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
            var mon = MonitorFromPoint(pnt, 2/*MONITOR_DEFAULTTONEAREST*/);
            GetDpiForMonitor(mon, dpiType, out dpiX, out dpiY);
        }

        /// <summary>
        /// スケールを取得する
        /// </summary>
        /// <param name="screen">対象モニタ</param>
        /// <returns>96DPIを1.0とした時のスケール</returns>
        public static float GetScale(this Screen screen)
        {
            uint dpiX, dpiY;
            screen.GetDpi(DpiType.Effective, out dpiX, out dpiY);
            // Example: 144 DPI gives 1.5, and 120 DPI gives 1.25.
            return dpiX / 96f;
        }
    }
}

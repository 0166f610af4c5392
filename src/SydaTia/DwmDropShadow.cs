/*
 * Gives a borderless WPF window the DWM shadow by enabling non-client rendering and then extending
 * the frame one pixel into the top of the client area. If the window has no handle yet, the
 * attempt is made again from SourceInitialized. That handler unsubscribes itself first, so the
 * retry runs only once per window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace SydaTia
{
    /// <summary>
    /// 为无边框窗口加上系统（DWM）阴影
    /// </summary>
    public static class DwmDropShadow
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The attribute index and the value for DwmSetWindowAttribute, which is passed by
        /// reference as a 4-byte int.
        /// </summary>
        private const int DWMWA_NCRENDERING_POLICY = 2;
        private const int DWMNCRP_ENABLED = 2;

        /// <summary>
        /// Sequential layout so the four ints line up with the native MARGINS order: left, right,
        /// top, bottom.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Margins
        {
            public int Left;
            public int Right;
            public int Top;
            public int Bottom;
        }

        [DllImport("dwmapi.dll", PreserveSig = true)]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        [DllImport("dwmapi.dll")]
        private static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref Margins margins);

        /// <summary>
        /// 给窗口加阴影；窗口句柄尚未创建时，在 SourceInitialized 时再加。失败时不做处理
        /// </summary>
        public static void DropShadowToWindow(Window window)
        {
            // A false result here means the shadow was not applied yet; the handler below tries
            // again once the window's handle exists.
            if (!DropShadow(window))
            {
                window.SourceInitialized += Window_SourceInitialized;
            }
        }

        private static void Window_SourceInitialized(object sender, EventArgs e)
        {
            Window window = (Window)sender;
            window.SourceInitialized -= Window_SourceInitialized;
            DropShadow(window);
        }

        private static bool DropShadow(Window window)
        {
            try
            {
                IntPtr hwnd = new WindowInteropHelper(window).Handle;
                // Before the window's source is created, WindowInteropHelper reports IntPtr.Zero.
                if (hwnd == IntPtr.Zero)
                {
                    return false;
                }

                int policy = DWMNCRP_ENABLED;
                // A nonzero HRESULT means failure, and the frame is then not extended.
                if (DwmSetWindowAttribute(hwnd, DWMWA_NCRENDERING_POLICY, ref policy, sizeof(int)) != 0)
                {
                    return false;
                }

                // DWM draws the shadow only for a frame extended into the client area; a single
                // pixel at the top keeps that extension minimal.
                Margins margins = new Margins { Left = 0, Right = 0, Top = 1, Bottom = 0 };
                // S_OK is zero, so any other HRESULT reports the shadow as not applied.
                return DwmExtendFrameIntoClientArea(hwnd, ref margins) == 0;
            }
            catch (Exception ex)
            {
                // 没有 DWM（如远程桌面的经典主题）时不加阴影
                logger.Warn(ex, "failed to drop shadow to window.");
                return false;
            }
        }
    }
}

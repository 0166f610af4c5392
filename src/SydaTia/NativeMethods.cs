/*
 * Wraps the kernel32 OutputDebugStringW import so callers can send debug text without checking the
 * platform themselves; the import is only called when running on Windows NT.
 */
using System;
using System.Runtime.InteropServices;

namespace SydaTia
{
    /// <summary>
    /// Windows 系统函数
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", EntryPoint = "OutputDebugStringW", CharSet = CharSet.Unicode)]
        private static extern void OutputDebugStringNative(string message);

        /// <summary>
        /// 输出调试信息（DebugView 可见）；非 Windows 系统上不输出
        /// </summary>
        internal static void OutputDebugStringW(string message)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                OutputDebugStringNative(message);
            }
        }
    }
}

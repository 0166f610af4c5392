using System.Runtime.InteropServices;

namespace FenreVio
{
    public static partial class SafeNativeMethods
    {
        /// <summary>
        /// 会议状态改变的回调函数原型定义
        /// </summary>
        /// <param name="status">会议变化状态</param>
        /// <param name="reason">会议变化的原因</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void MeetingStatusChangedCallback(int status, int reason);
    }
}

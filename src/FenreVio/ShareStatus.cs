using System.Runtime.InteropServices;

namespace FenreVio
{
    /// <summary>
    /// ShareStatus 桌面共享状态改变通知
    /// </summary>
    internal enum ShareStatus
    {
        /// <summary>
        /// Implicit values 0 to 6 follow declaration order, so inserting or reordering members
        /// changes every later number.
        /// </summary>
        SelfSendBegin, //自己开始共享桌面
        SelfSendEnd, //自己结束共享桌面
        OtherShareBegin, //别人开始共享桌面
        OtherShareEnd, //别人结束共享桌面
        ViewOtherSharing, //正在查看别人共享桌面
        Pause, // 暂停共享
        Resume, // 恢复共享
    }

    public static partial class SafeNativeMethods
    {
        /// <summary>
        /// status is a raw int; compare it against ShareStatus values, which start at zero.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ShareStatusCallback(int status, uint userId);
    }

}

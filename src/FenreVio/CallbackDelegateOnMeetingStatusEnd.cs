using System.Runtime.InteropServices;

namespace FenreVio
{
    public static partial class SafeNativeMethods
    {
        /// <summary>
        /// 当会议结束时，回调函数
        /// </summary>
        /// <param name="bIsNormalEnd">正常结束还是异常结束，MP4转换时，需要针对这点做不同的处理</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackDelegateOnMeetingStatusEnd(bool bIsNormalEnd);
    }
}

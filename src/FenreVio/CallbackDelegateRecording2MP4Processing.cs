using System.Runtime.InteropServices;

namespace FenreVio
{
    public static partial class SafeNativeMethods
    {
        /// <summary>
        /// 记录文件转换MP4过程回调进度
        /// </summary>
        /// <param name="PercentageOfProgress"> 进度0-100</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackDelegateRecording2MP4Processing(int PercentageOfProgress);
    }
}

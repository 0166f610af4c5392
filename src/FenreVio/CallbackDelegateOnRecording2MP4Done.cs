using System;
using System.Runtime.InteropServices;

namespace FenreVio
{
    public static partial class SafeNativeMethods
    {

        /// <summary>
        /// 录制文件转换MP4结束时调用的回调函数
        /// </summary>
        /// <param name="bsuccess"> 是否成功转换 </param>
        /// <param name="iResult"> if bsuccess is false, iResult returns the error code </param>
        /// <param name="szPath"> If successful, return the generated MP4 path. </param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackDelegateOnRecording2MP4Done(bool bsuccess, int iResult, IntPtr szPath);
    }
}

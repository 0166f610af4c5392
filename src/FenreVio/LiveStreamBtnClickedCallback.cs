using System.Runtime.InteropServices;

namespace FenreVio
{
    public static partial class SafeNativeMethods
    {
        //用户点击了 Live Stream 按钮后的回调
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void LiveStreamBtnClickedCallback();
    }
}

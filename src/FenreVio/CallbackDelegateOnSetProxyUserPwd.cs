using System;
using System.Runtime.InteropServices;

namespace FenreVio
{
    public static partial class SafeNativeMethods
    {
        /// <summary>
        /// 需要设置代理账号时回调
        /// </summary>
        /// <param name="strProxyUser">代理用户名</param>
        /// <param name="strProxyPsw">代理密码</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public delegate bool CallbackDelegateOnSetProxyUserPwd(out IntPtr strProxyUser, out IntPtr strProxyPsw);
    }
}

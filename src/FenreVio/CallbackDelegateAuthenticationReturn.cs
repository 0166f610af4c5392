using System.Runtime.InteropServices;

namespace FenreVio
{
    public static partial class SafeNativeMethods
    {
        /// <summary>
        /// 返回登录结果的回调函数原型定义
        /// </summary>
        /// <param name="nRet">回调返回值，如为0则登录成功，服务器配置信息已下载更新完毕，可以开始或加入会议</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackDelegateAuthenticationReturn(int nRet);
    }
}

using FenreVio;

namespace SydaTia
{
    /// <summary>
    /// 视频SDK账号的登录状态（与 App.VideoSdkLoginStatus 比较）
    /// </summary>
    public static class LoginStatus
    {
        /// <summary>
        /// 已登录
        /// </summary>
        public const int Online = SafeNativeMethods.SDK_LN_Logined;
    }
}

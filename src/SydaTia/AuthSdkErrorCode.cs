namespace SydaTia
{
    /// <summary>
    /// SafeNativeMethods.AuthSdk 的返回值
    /// </summary>
    public enum AuthSdkErrorCode
    {
        /// <summary>
        /// 认证请求已发出，结果由认证回调返回
        /// </summary>
        AUTHSDKERROR_SUCC = 0,
    }
}

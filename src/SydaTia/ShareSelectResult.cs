namespace SydaTia
{
    /// <summary>
    /// SafeNativeMethods.ShowShareContentSelectWindow 的返回值
    /// </summary>
    public enum ShareSelectResult
    {
        /// <summary>
        /// 共享内容选择窗口已显示
        /// </summary>
        SUCCESS = 0,
    }
}

namespace SydaTia
{
    /// <summary>
    /// SafeNativeMethods.DisableViewerAnnotate 的参数
    /// </summary>
    public enum DisableAnnotateDataType
    {
        /// <summary>
        /// 禁用
        /// </summary>
        Disable = 1,
    }
}

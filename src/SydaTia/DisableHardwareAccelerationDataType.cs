namespace SydaTia
{
    /// <summary>
    /// SafeNativeMethods.DisableMeetingTimeErrorPrompt 的参数
    /// </summary>
    public enum DisableHardwareAccelerationDataType
    {
        /// <summary>
        /// 禁用
        /// </summary>
        Disable = 1,
    }
}

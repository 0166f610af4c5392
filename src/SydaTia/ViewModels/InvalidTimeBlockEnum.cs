namespace SydaTia.ViewModels
{
    /// <summary>
    /// 设置会议时间段的检查结果
    /// </summary>
    public enum InvalidTimeBlockEnum
    {
        /// <summary>
        /// 时间段有效
        /// </summary>
        None = 0,

        /// <summary>
        /// 开始时间早于当前时间
        /// </summary>
        BeforeNow,

        /// <summary>
        /// 时间段已被其他会议占用
        /// </summary>
        Occupied,
    }
}

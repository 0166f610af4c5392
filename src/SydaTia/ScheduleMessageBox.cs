namespace SydaTia
{
    /// <summary>
    /// 预约成功提示窗口关闭时用户选择的操作
    /// </summary>
    public enum ScheduleMessageBox
    {
        /// <summary>
        /// 直接关闭
        /// </summary>
        NONE = 0,

        /// <summary>
        /// 选择参会人（随后打开邀请窗口）
        /// </summary>
        SELECTRUSER = 1,
    }
}

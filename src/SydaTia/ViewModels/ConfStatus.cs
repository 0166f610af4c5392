namespace SydaTia.ViewModels
{
    /// <summary>
    /// 会议状态，取值与 Models.Response.ConfStatus 一一对应（界面层由其强制转换得到）
    /// </summary>
    public enum ConfStatus
    {
        /// <summary>
        /// 未开始
        /// </summary>
        Start = 0,

        /// <summary>
        /// 进行中
        /// </summary>
        Progressing = 1,

        /// <summary>
        /// 已结束
        /// </summary>
        Ended = 2,

        /// <summary>
        /// 已取消
        /// </summary>
        Cancelled = 3,
    }
}

namespace SydaTia
{
    /// <summary>
    /// 会中呼叫联系人的状态
    /// </summary>
    public enum CallStatus
    {
        /// <summary>
        /// 呼叫中
        /// </summary>
        Calling = 0,

        /// <summary>
        /// 已接受
        /// </summary>
        Accepted,

        /// <summary>
        /// 已拒绝
        /// </summary>
        Rejected,

        /// <summary>
        /// 对方忙
        /// </summary>
        Busy,

        /// <summary>
        /// 已取消
        /// </summary>
        Canceled,

        /// <summary>
        /// 超时无应答
        /// </summary>
        NoResponse,
    }
}

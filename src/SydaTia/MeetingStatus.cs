namespace SydaTia
{
    /// <summary>
    /// 视频SDK会议状态回调中的状态值
    /// </summary>
    public enum MeetingStatus
    {
        /// <summary>
        /// 正在连接会议
        /// </summary>
        MEETING_STATUS_CONNECTING = 1,

        /// <summary>
        /// 已在会议中
        /// </summary>
        MEETING_STATUS_INMEETING = 3,

        /// <summary>
        /// 入会失败（reason 为失败原因）
        /// </summary>
        MEETING_STATUS_FAILED = 6,

        /// <summary>
        /// 会议结束（reason 为结束原因）
        /// </summary>
        MEETING_STATUS_ENDED = 7,
    }
}

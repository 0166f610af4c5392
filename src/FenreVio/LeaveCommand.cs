namespace FenreVio
{
    /// <summary>
    /// SafeNativeMethods.LeaveMeeting 的参数
    /// </summary>
    public enum LeaveCommand
    {
        /// <summary>
        /// 离开会议（会议继续）
        /// </summary>
        LeaveMeeting = 0,
    }
}

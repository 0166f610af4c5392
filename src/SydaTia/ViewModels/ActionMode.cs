namespace SydaTia.ViewModels
{
    /// <summary>
    /// 入会控件的用途
    /// </summary>
    public enum ActionMode
    {
        /// <summary>
        /// 加入会议
        /// </summary>
        JoinMeeting = 0,

        /// <summary>
        /// 入会后直接共享屏幕
        /// </summary>
        ShareScreen,
    }
}

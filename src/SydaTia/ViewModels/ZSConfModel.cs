namespace SydaTia.ViewModels
{
    /// <summary>
    /// 专属会议室的设置
    /// </summary>
    public class ZSConfModel
    {
        #region Properties

        public string MeetingNumber { get; set; }

        /// <summary>
        /// 会议密码
        /// </summary>
        public string HostKey { get; set; }

        /// <summary>
        /// 允许在主持人之前入会
        /// </summary>
        public bool OptionJbh { get; set; }

        /// <summary>
        /// 主持人入会时开启视频
        /// </summary>
        public bool OptionVideoHost { get; set; }

        /// <summary>
        /// 参会者入会时开启视频
        /// </summary>
        public bool OptionVideoParticipants { get; set; }
        #endregion
    }
}

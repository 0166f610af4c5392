using System;

namespace SydaTia.ViewModels
{
    /// <summary>
    /// 预约/编辑会议时的会议详情（预约界面绑定 ConfName、HostKey、IsCycle）
    /// </summary>
    public class AppointmentDetails : ViewModelBase
    {
        private string confName;
        private string hostKey;
        private bool isCycle;

        #region Properties

        public string MeetingNumber { get; set; }

        public string ConfName
        {
            get { return confName; }
            set { SetProperty(ref confName, value); }
        }

        public string HostName { get; set; }

        /// <summary>
        /// 会议密码
        /// </summary>
        public string HostKey
        {
            get { return hostKey; }
            set { SetProperty(ref hostKey, value); }
        }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// 会议时长
        /// </summary>
        public TimeSpan Duration
        {
            get { return EndTime - StartTime; }
        }

        /// <summary>
        /// 周期会议
        /// </summary>
        public bool IsCycle
        {
            get { return isCycle; }
            set { SetProperty(ref isCycle, value); }
        }

        public AppointmentTypeEnum AppointmentType { get; set; }

        public ConfStatus ConfStatus { get; set; }

        /// <summary>
        /// 会议容量
        /// </summary>
        public int ConfNumParties { get; set; }

        /// <summary>
        /// 可提前开会的分钟数
        /// </summary>
        public int SpanStartAhead { get; set; }

        /// <summary>
        /// 允许在主持人之前入会：1 是，0 否
        /// </summary>
        public int OptionJbh { get; set; }

        /// <summary>
        /// 主持人入会时开启视频：1 是，2 否
        /// </summary>
        public int OptionVideoHost { get; set; }

        /// <summary>
        /// 参会者入会时开启视频：1 是，2 否
        /// </summary>
        public int OptionVideoParticipants { get; set; }

        /// <summary>
        /// 立即召开的会议：1 是，0 否
        /// </summary>
        public int IsInstantMeeting { get; set; }

        public bool EnableWatermark { get; set; }

        public bool EnableInterpretation { get; set; }

        /// <summary>
        /// 企业直播
        /// </summary>
        public bool EnableEnterpriseWebcast { get; set; }

        /// <summary>
        /// 自定义直播
        /// </summary>
        public bool EnableCustomWebcast { get; set; }

        /// <summary>
        /// 推流地址
        /// </summary>
        public string StreamUrl { get; set; }

        /// <summary>
        /// 推流密钥
        /// </summary>
        public string StreamKey { get; set; }

        /// <summary>
        /// 观看地址
        /// </summary>
        public string StreamWatchUrl { get; set; }
        #endregion
    }
}

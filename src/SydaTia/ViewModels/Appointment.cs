/*
 * Holds one booked meeting as a view model. Most values are plain auto-properties. Only
 * AppointmentDateVisibility goes through SetProperty, so it is the one value whose later changes
 * refresh the bound list.
 */
using System;
using System.Windows;

namespace SydaTia.ViewModels
{
    /// <summary>
    /// 已预约的会议（我的会议列表、会议室占用时段）
    /// </summary>
    public class Appointment : ViewModelBase
    {
        /// <summary>
        /// Backing field for AppointmentDateVisibility; it starts at Visible, the enum's default,
        /// until a value is assigned.
        /// </summary>
        private Visibility appointmentDateVisibility;

        #region Properties

        public string MeetingNumber { get; set; }

        public uint VirtualConfId { get; set; }

        public string ConfName { get; set; }

        public string HostName { get; set; }

        public string Password { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// 会议时长
        /// </summary>
        public TimeSpan Duration
        {
            // Recomputed on every read from the two times, e.g. 09:00 to 10:30 gives 01:30:00; it
            // is negative if EndTime is earlier than StartTime.
            get { return EndTime - StartTime; }
        }

        /// <summary>
        /// 可提前开会的分钟数
        /// </summary>
        public int SpanStartAhead { get; set; }

        public bool IsCycleMeeting { get; set; }

        /// <summary>
        /// 自己预约的会议（不是被邀请的）
        /// </summary>
        public bool IsOwn { get; set; }

        /// <summary>
        /// 会议室占用时段是自己的会议
        /// </summary>
        public bool IsMe { get; set; }

        public uint MeetingCapacity { get; set; }

        public bool EnableWatermark { get; set; }

        /// <summary>
        /// 开会用的视频账号ID
        /// </summary>
        public string TUserID { get; set; }

        /// <summary>
        /// 开会用的视频账号Token
        /// </summary>
        public string TToken { get; set; }

        /// <summary>
        /// 列表中是否显示会议日期（跨天的会议显示）
        /// </summary>
        public Visibility AppointmentDateVisibility
        {
            get { return appointmentDateVisibility; }
            // SetProperty raises PropertyChanged only when the value differs, so assigning
            // Collapsed twice notifies once.
            set { SetProperty(ref appointmentDateVisibility, value); }
        }
        #endregion
    }
}

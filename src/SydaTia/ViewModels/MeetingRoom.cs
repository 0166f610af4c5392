using System.Collections.ObjectModel;

namespace SydaTia.ViewModels
{
    /// <summary>
    /// 会议室及其已预约的会议（会议室选择列表中的一项）
    /// </summary>
    public class MeetingRoom
    {
        #region Properties

        /// <summary>
        /// 会议室ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 会议室名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 容纳人数
        /// </summary>
        public int SeatNumber { get; set; }

        /// <summary>
        /// 会议室中已预约的会议
        /// </summary>
        public ObservableCollection<Appointment> AppointmentList { get; set; } = new ObservableCollection<Appointment>();
        #endregion
    }
}

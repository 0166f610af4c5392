using System.Collections.Generic;

namespace SydaTia.Models.Response
{
    /// <summary>
    /// 会议室的会议列表数据
    /// </summary>
    public class RoomMeetingListDataModel:DataModel
    {
        #region Properties
        /// <summary>
        /// 会议室
        /// </summary>
        public RoomBasicDataModel Room { get; set; }
        /// <summary>
        /// 会议
        /// </summary>
        public List<MeetingBasicDataModel> Confs { get; set; }
        #endregion Properties
    }
}

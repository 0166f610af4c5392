/*
 * Room fields inherited from RoomBasicDataModel plus the room's meetings as MeetingBasicDataModel
 * items in Confs.
 */
using System.Collections.Generic;

namespace SydaTia.Models.Response
{
    public class RoomBasicMeetingListDataModel:RoomBasicDataModel
    {
        #region Properties
        /// <summary>
        /// 会议
        /// </summary>
        public List<MeetingBasicDataModel> Confs { get; set; }
        #endregion Properties
    }
}

/*
 * A list result in which the inherited data holds the user's own meetings and MeetingsToJoin holds
 * a second list of the same model.
 */
using System.Collections.Generic;

namespace SydaTia.Models.Response
{
    /// <summary>
    /// 用户的会议（data）及被邀请参加的会议
    /// </summary>
    public class GetMeetingsByLoginNameAndTimeResponse : ResultWithListData<MeetingDataModel>
    {
        #region Properties
        public List<MeetingDataModel> MeetingsToJoin { get; set; }
        #endregion
    }
}

/*
 * Holds one called contact with the meeting and call state, as plain data. The class does not
 * derive from ViewModelBase, so later edits to Status or TimeStamp raise no PropertyChanged.
 */
using System;
using System.Windows.Media;

namespace SydaTia.ViewModels
{
    /// <summary>
    /// 会中呼叫列表中的一项（被呼叫的联系人及呼叫状态）
    /// </summary>
    public class MeetingCallStatusListItemModel
    {
        #region Properties

        /// <summary>
        /// 被呼叫者的云信账号
        /// </summary>
        public string ImAccid { get; set; }

        public string ContactName { get; set; }

        public ImageBrush AvatarImage { get; set; }

        public SolidColorBrush FirstLetterBackground { get; set; }

        /// <summary>
        /// 本次呼叫的会话ID
        /// </summary>
        public string SessionID { get; set; }

        public string MeetingID { get; set; }

        public string MeetingPassword { get; set; }

        public CallStatus Status { get; set; }

        /// <summary>
        /// 最近一次呼叫的时间（用于判断超时无应答）
        /// </summary>
        public DateTime TimeStamp { get; set; }
        #endregion
    }
}

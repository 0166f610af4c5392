/*
 * Pairs a past meeting's ID with its name and formats them as one line of text.
 */
namespace SydaTia.ViewModels
{
    /// <summary>
    /// 加入过的会议（入会历史，在设置中存为 "会议号#会议名称"）
    /// </summary>
    public class MeetingHistoryItem
    {
        #region Properties

        public string MeetingID { get; set; }

        public string MeetingName { get; set; }
        #endregion

        /// <summary>
        /// 入会历史列表中显示的文字
        /// </summary>
        public override string ToString()
        {
            // ID 123 with name Weekly gives "123  Weekly" with two spaces; a null or empty name
            // gives just "123".
            return string.IsNullOrEmpty(MeetingName) ? MeetingID : MeetingID + "  " + MeetingName;
        }
    }
}

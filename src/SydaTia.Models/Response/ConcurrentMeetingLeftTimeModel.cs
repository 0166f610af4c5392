/*
 * SimpleResult plus the remaining seconds, which stay null when the response carries no value.
 */
namespace SydaTia.Models.Response
{
    public class ConcurrentMeetingLeftTimeModel : SimpleResult
    {
        #region Properties
        /// <summary>
        /// 会议剩余时间（秒）
        /// </summary>
        public int? LeftTime { get; set; }
        #endregion
    }
}

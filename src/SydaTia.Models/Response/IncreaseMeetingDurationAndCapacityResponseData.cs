using System;

namespace SydaTia.Models.Response
{
    /// <summary>
    /// 延长时长、扩容后的会议
    /// </summary>
    public class IncreaseMeetingDurationAndCapacityResponseData
    {
        #region Properties
        /// <summary>
        /// 会议开始时间（UTC）
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 新的会议时长（分钟）
        /// </summary>
        public int Duration { get; set; }
        /// <summary>
        /// 新的会议容量
        /// </summary>
        public int ConfParties { get; set; }
        #endregion
    }
}

using System;

namespace SydaTia.Models.Response
{
    /// <summary>
    /// 邀请邮件、短信内容
    /// </summary>
    public class ContentModel : DataModel
    {
        #region Properties
        /// <summary>
        /// 会议开始时间（UTC）
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 内容模板，${startTime} 为开始时间占位符
        /// </summary>
        public string Content { get; set; }
        public string JoinUrl { get; set; }
        #endregion
    }
}

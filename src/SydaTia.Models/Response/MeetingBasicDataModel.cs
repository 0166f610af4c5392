using System;

namespace SydaTia.Models.Response
{
    /// <summary>
    /// 会议基本数据
    /// </summary>
    public class MeetingBasicDataModel:DataModel
    {
        #region Properties
        /// <summary>
        /// 会议名称
        /// </summary>
        public string ConfName { get; set; }
        /// <summary>
        /// 发起人姓名
        /// </summary>
        public string HostName { get; set; }
        /// <summary>
        /// 会议开始时间
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 会议结束时间
        /// </summary>
        /// <remarks>永不结束的会议该属性值无效</remarks>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// 会议时长（分钟）
        /// </summary>
        public int Duration { get; set; }
        /// <summary>
        /// 在开会前多长时间可进入会议
        /// 单位：秒
        /// </summary>
        public int BeforeTime { get; set; }
        /// <summary>
        /// 当前登录用户是否会议组织者
        /// </summary>
        public bool IsMe { get; set; }
        #endregion Properties
    }
}

namespace SydaTia.Models.Response
{
    /// <summary>
    /// 会议室基本数据
    /// </summary>
    public class RoomBasicDataModel:RoomLightBasicDataModel
    {
        #region Properties
        
        /// <summary>
        /// 是否公开或隐藏会议室
        /// </summary>
        public ShareFlagType ShareFlag { get; set; }
        /// <summary>
        /// 会议室容量
        /// </summary>
        public int RoomParties { get; set; }
        /// <summary>
        /// 会议室名称
        /// </summary>
        public string RoomName { get; set; }
        /// <summary>
        /// 在会议开始前多长时间可进入会议室
        /// </summary>
        public int BeforeTime { get; set; }
        #endregion Properties
    }
}

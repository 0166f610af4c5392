/*
 * Meeting details deserialized with Newtonsoft.Json. Properties without a JsonProperty attribute
 * bind by their own names; the others map from server fields such as confName, beforeTime,
 * isTuiliu, diyTuiliu and liveUrl. The option flags and conf_status are read as enums from
 * integers, so the server's numbers must line up with OptionJbhStatus, the two video status enums
 * and ConfStatus.
 */
using System;
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    /// <summary>
    /// 会议详细信息
    /// </summary>
    public class ConfigDataModel : DataModel
    {
        #region Properties
        public string MeetingNumber { get; set; }
        [JsonProperty(PropertyName = "confName")]
        public string MeetingName { get; set; }
        /// <summary>
        /// 会议密码
        /// </summary>
        public string HostKey { get; set; }
        public OptionJbhStatus OptionJbh { get; set; }
        /// <summary>
        /// The lower-case names still bind, because Json.NET matches property names
        /// case-insensitively when it deserializes.
        /// </summary>
        public OptionVideoHostStatus optionVideoHost { get; set; }
        public OptionVideoParticipantsStatus optionVideoParticipants { get; set; }
        /// <summary>
        /// 会议开始时间（UTC）
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 会议时长（分钟）
        /// </summary>
        public int Duration { get; set; }
        [JsonProperty(PropertyName = "conf_status")]
        public ConfStatus ConfStatus { get; set; }
        /// <summary>
        /// 2：周期会议
        /// </summary>
        public int ConfType { get; set; }
        /// <summary>
        /// 提前入会时间（分钟）
        /// </summary>
        [JsonProperty(PropertyName = "beforeTime")]
        public int SpanStartAhead { get; set; }
        /// <summary>
        /// Nullable, unlike Duration, so a missing party count stays distinguishable from zero.
        /// </summary>
        public int? ConfNumParties { get; set; }
        public int Watermark { get; set; }
        public int Interpretation { get; set; }
        [JsonProperty(PropertyName = "isTuiliu")]
        public int EnterpriseWebcast { get; set; }
        [JsonProperty(PropertyName = "diyTuiliu")]
        public int CustomWebcast { get; set; }
        public string StreamUrl { get; set; }
        public string StreamKey { get; set; }
        [JsonProperty(PropertyName = "liveUrl")]
        public string WatchUrl { get; set; }
        /// <summary>
        /// Unsigned and nullable: when the field is absent from the JSON, the value is left as
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "virConfId")]
        public uint? VirtualConfId { get; set; }
        /// <summary>
        /// 视频SDK开会账号
        /// </summary>
        [JsonProperty(PropertyName = "t_userId")]
        public string UserId { get; set; }
        [JsonProperty(PropertyName = "t_token")]
        public string Token { get; set; }
        #endregion Properties
    }
}

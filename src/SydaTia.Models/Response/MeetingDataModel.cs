/*
 * Full meeting record: MeetingBasicDataModel's name, times and duration plus number, status, ids
 * and capacity. Renamed keys cover the status, the t_ pair, virConfId and confNumParties.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    public class MeetingDataModel : MeetingBasicDataModel
    {
        #region Properties
        public string MeetingNumber { get; set; }
        /// <summary>
        /// The serializer converts the conf_status value into the ConfStatus type.
        /// </summary>
        [JsonProperty(PropertyName="conf_status")]
        public ConfStatus ConfStatus { get; set; }
        public int ConfType { get; set; }
        [JsonProperty(PropertyName = "t_userId")]
        public string TUserID { get; set; }
        [JsonProperty(PropertyName = "t_token")]
        public string TToken { get; set; }
        public uint ConfId { get; set; }
        [JsonProperty(PropertyName = "virConfId")]
        public uint VirtualConfId { get; set; }
        public uint BeInvited { get; set; }
        public string Password { get; set; }
        [JsonProperty(PropertyName="confNumParties")]
        public uint MeetingCapacity { get; set; }
        public uint Watermark { get; set; }
        #endregion Properties
    }
}

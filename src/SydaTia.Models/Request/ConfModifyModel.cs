/*
 * Token-bearing request carrying a meeting's settings. Properties with JsonProperty go out under
 * the keys shown; the rest use the serializer's default names.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class ConfModifyModel : BaseTokenDataModel
    {
        #region Construcotes
        public ConfModifyModel() { }

        public ConfModifyModel(string userName, string password)
            : base(userName, password)
        {
        }
        #endregion

        #region Properties
        public string MeetingNumber { set; get; }

        public string ConfName { get; set; }
        public int OptionJbh { get; set; }
        public string HostKey { get; set; }
        public int OptionVideoParticipants { get; set; }
        public int OptionVideoHost { get; set; }
        public string StartTime { get; set; }
        public int Duration  {get;set;}
        /// <summary>
        /// The four Enable properties are ints, not bools, so the server receives numbers.
        /// </summary>
        [JsonProperty(PropertyName="watermark")]
        public int EnableWatermark { get; set; }
        [JsonProperty(PropertyName="isTuiliu")]
        public int EnableEnterpriseWebcast { get; set; }
        [JsonProperty(PropertyName = "interpretation")]
        public int EnableInterpretation { get; set; }
        [JsonProperty(PropertyName = "diyTuiliu")]
        public int EnableCustomWebcast { get; set; }
        /// <summary>
        /// StreamUrl, StreamKey and LiveUrl have no renaming and are sent as plain strings.
        /// </summary>
        public string StreamUrl { get; set; }
        public string StreamKey { get; set; }
        public string LiveUrl { get; set; }
        #endregion Properties
    }
}

/*
 * Internal response with a meeting's settings and the requester's role on top of SimpleResult's
 * status. Flags arrive as unsigned integers under renamed keys such as isBingfa and isPstn. The
 * serializer parses StartTime into a DateTime.
 */
using System;
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    class MeetingCommonInfo:SimpleResult
    {
        [JsonProperty(PropertyName = "watermark")]
        public uint WatermarkEnabled { get; set; }
        [JsonProperty(PropertyName="isBingfa")]
        public uint IsConcurrentMode { get; set; }
        public uint IsHost { get; set; }
        [JsonProperty(PropertyName = "numPartis")]
        public int Capacity { get; set; }
        [JsonProperty(PropertyName = "isPstn")]
        public uint PstnEnabled { get; set; }
        [JsonProperty(PropertyName = "callOut")]
        public uint CalloutEnabled { get; set; }
        public string SiteSign { get; set; }
        public string UserEmail { get; set; }
        public string LoginName { get; set; }
        [JsonProperty(PropertyName = "confName")]
        public string MeetingName { get; set; }
        public DateTime StartTime { get; set; }
        public int Duration { get; set; }
        /// <summary>
        /// uint here, while ConcurrentModeUserModifyMeetingModel sends beforeTime as int.
        /// </summary>
        [JsonProperty(PropertyName = "beforeTime")]
        public uint SpanStartAhead { get; set; }
        /// <summary>
        /// Has no renaming and sits beside Capacity, which is read from numPartis.
        /// </summary>
        public int MaxCapacity { get; set; }
    }
}

/*
 * Extends the meeting-modify request with two integers sent as beforeTime and numPartis, keeping
 * every ConfModifyModel field and the inherited token.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class ConcurrentModeUserModifyMeetingModel : ConfModifyModel
    {
        public ConcurrentModeUserModifyMeetingModel() { }

        public ConcurrentModeUserModifyMeetingModel(string userName, string password)
            : base(userName, password)
        {
        }
        #region Properties
        [JsonProperty(PropertyName="beforeTime")]
        public int SpanStartAhead{get;set;}
        [JsonProperty(PropertyName = "numPartis")]
        public int MeetingCapacity { get; set; }

        #endregion Properties
    }
}

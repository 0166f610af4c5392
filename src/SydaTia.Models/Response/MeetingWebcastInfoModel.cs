/*
 * Internal payload with the same three stream strings that the meeting requests send.
 */
namespace SydaTia.Models.Response
{
    class MeetingWebcastInfoModel:DataModel
    {
        public string StreamUrl { get; set; }
        public string StreamKey { get; set; }
        public string LiveUrl { get; set; }
    }
}

/*
 * Plain internal container whose Token and TimeStamp are set by the caller; it computes nothing
 * itself.
 */
namespace SydaTia.Models.Request
{
    class GetVideoSdkLoginInfoRequestModel
    {
        public string UserId { get; set; }
        public string LoginName { get; set; }
        public string SiteSign { get; set; }
        public string TimeStamp { get; set; }
        public string Token { get; set; }
        public uint IsStart { get; set; }
    }
}

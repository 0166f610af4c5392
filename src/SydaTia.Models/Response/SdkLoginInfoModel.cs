/*
 * Internal result adding a login name, password, user id and two tokens to SimpleResult;
 * LoginPswd, UserId and Token come from renamed JSON keys.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    class SdkLoginInfoModel:SimpleResult
    {
        public string LoginName { get; set; }
        [JsonProperty(PropertyName="pass")]
        public string LoginPswd { get; set; }
        [JsonProperty(PropertyName="zoomId")]
        public string UserId { get; set; }
        [JsonProperty(PropertyName = "zoomToken")]
        public string Token { get; set; }
        public string Zak { get; set; }
    }
}

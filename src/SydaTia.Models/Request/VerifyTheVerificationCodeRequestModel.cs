/*
 * Checks a received code against the id of the code that was sent. The two fields serialize as
 * smsCodeId and smsCode.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class VerifyTheVerificationCodeRequestModel
    {
        [JsonProperty(PropertyName = "smsCodeId")]
        public string VerificationCodeId { get; set; }
        [JsonProperty(PropertyName = "smsCode")]
        public string VerificationCode { get; set; }
    }
}

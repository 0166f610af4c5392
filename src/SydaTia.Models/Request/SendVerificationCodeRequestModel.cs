/*
 * Asks for a verification code to be sent to a phone. The number and country code serialize as
 * mobile and countryCode.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class SendVerificationCodeRequestModel
    {
        [JsonProperty(PropertyName = "mobile")]
        public string PhoneNumber { get; set; }
        [JsonProperty(PropertyName = "countryCode")]
        public string ISOCountryCode { get; set; }
        public string Type { get; set; }
    }
}

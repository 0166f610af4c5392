/*
 * Internal result adding the string VerificationCodeId, read from the smsCodeId key.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    class SendVerificationCodeResponseModel:SimpleResult
    {
        #region Properties

        [JsonProperty(PropertyName="smsCodeId")]
        public string VerificationCodeId { get; set; }

        #endregion
    }
}

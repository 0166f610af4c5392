/*
 * Request body for binding a phone number: it inherits the credential token and sends the country
 * code and number under the JSON keys countryCode and mobile.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    class BindMobilePhoneNumberRequestModel : BaseTokenDataModel
    {
        public BindMobilePhoneNumberRequestModel() { }
        public BindMobilePhoneNumberRequestModel(string userName, string password)
            : base(userName, password)
        {
        }
        #region Properties

        [JsonProperty(PropertyName = "countryCode")]
        public string ISOCountryCode
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "mobile")]
        public string MobilePhoneNumber
        {
            get;
            set;
        }

        #endregion Properties
    }
}

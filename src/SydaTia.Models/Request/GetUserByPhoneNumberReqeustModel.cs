/*
 * Login-free lookup by phone number. The constructor stamps ticks, and Token hashes the phone
 * number, a fixed key segment and that stamp through TokenUtility.MD5Hash. The country code is
 * sent but is not part of the hash.
 */
using Newtonsoft.Json;
using System;

namespace SydaTia.Models.Request
{
    class GetUserByPhoneNumberReqeustModel
    {
        public GetUserByPhoneNumberReqeustModel()
        {
            this.TimeStamp = DateTime.UtcNow.Ticks;
        }

        [JsonProperty(PropertyName="mobile")]
        public string PhoneNumber { get; set; }
        [JsonProperty(PropertyName="countryCode")]
        public string ISOCountryCode { get; set; }
        public long TimeStamp { get; set; }
        public string Token 
        { 
            get 
            {
                string textToHash = string.Format(
                    System.Globalization.CultureInfo.InvariantCulture, 
                    "{0}|YOUR_PHONE_LOOKUP_KEY|{1}", 
                    this.PhoneNumber, 
                    this.TimeStamp);
                return TokenUtility.MD5Hash(textToHash);
            } 
        }
    }
}

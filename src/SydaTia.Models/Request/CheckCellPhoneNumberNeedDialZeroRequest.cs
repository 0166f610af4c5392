/*
 * Login-free request that signs itself instead of using the base credentials. The constructor
 * stamps UTC ticks once. Token hashes the meeting number, the phone number, a fixed middle segment
 * and that stamp, joined by "|". It uses a private MD5 helper rather than the shared one.
 */
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using System.Text;

namespace SydaTia.Models.Request
{
    class CheckCellPhoneNumberNeedDialZeroRequest
    {
        public CheckCellPhoneNumberNeedDialZeroRequest()
        { 
            // Fixed at construction, so repeated Token reads give the same hash unless TimeStamp
            // is reassigned; unlike GetActiveTimeStamp, the value is not forced to be unique.
            this.TimeStamp = DateTime.UtcNow.Ticks;
        }
        [JsonProperty(PropertyName="confNumber")]
        public string MeetingNumber { get; set; }
        [JsonProperty(PropertyName="phone")]
        public string CellPhoneNumber { get; set; }
        public long TimeStamp { get; set; }
        public string Token
        {
            get
            {
                // Invariant culture prints the long as plain digits; null numbers format as empty
                // segments.
                string textToHash = string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "{0}|{1}|YOUR_TOKEN_SALT|{2}",
                    MeetingNumber,
                    this.CellPhoneNumber,
                    this.TimeStamp
                    );
                return MD5Hash(textToHash);
            }
        }
        private string MD5Hash(string text)
        {
            try
            {
                using (MD5 md5 = MD5.Create())
                {
                    byte[] stringBytes = Encoding.UTF8.GetBytes(text);
                    var hash = md5.ComputeHash(stringBytes);
                    return BitConverter.ToString(hash)
                        .Replace("-", string.Empty).ToLowerInvariant();
                }
            }
            catch (Exception)
            {
                // On failure it returns an empty string, not the null that
                // BaseTokenDataModel.MD5Hash returns.
                return string.Empty;
            }
        }
    }
}

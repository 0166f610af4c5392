using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    /// <summary>
    /// Single sign-on from the web portal (appapi/singleLogin): the parameters of the /appsso link, passed on as given
    /// </summary>
    public class SingleLoginRequestModel
    {
        #region Properties

        public string Uid { get; set; }

        public string SiteSign { get; set; }

        [JsonProperty(PropertyName = "uname")]
        public string UName { get; set; }

        public string TimeStamp { get; set; }

        public string Token { get; set; }

        #endregion
    }
}

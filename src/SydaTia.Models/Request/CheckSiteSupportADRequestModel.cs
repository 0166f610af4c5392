/*
 * Signs a site sign with a fixed key segment and a timestamp, using BaseTokenDataModel's static
 * helpers without inheriting its credentials.
 */
namespace SydaTia.Models.Request
{
    public class CheckSiteSupportADRequestModel
    {
        private string TimeStamp_;
        public string SiteSign { get; set; }
        public string TimeStamp
        {
            get
            {
                // The stamp is created once on first read, so TimeStamp and Token agree however
                // often, and in whatever order, they are read.
                if (string.IsNullOrEmpty(TimeStamp_))
                {
                    TimeStamp_ = BaseTokenDataModel.GetActiveTimeStamp().ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                return TimeStamp_;
            }
        }
        public string Token
        {
            get
            {
                return BaseTokenDataModel.MD5Hash(string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "{0}|YOUR_VIRTUAL_USER_AUTH_KEY|{1}",
                    SiteSign,
                    TimeStamp));
            }
        }
    }
}

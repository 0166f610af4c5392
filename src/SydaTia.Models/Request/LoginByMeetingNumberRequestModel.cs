namespace SydaTia.Models.Request
{
    /// <summary>
    /// Login as a meeting's host by its number (appapi/loginByMeetingNumber), keyed token
    /// </summary>
    public class LoginByMeetingNumberRequestModel
    {
        private string TimeStamp_;

        #region Properties

        public string MeetingNumber { get; set; }

        public string TimeStamp
        {
            get
            {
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
                    MeetingNumber,
                    TimeStamp));
            }
        }

        #endregion
    }
}

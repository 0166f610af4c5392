namespace SydaTia.Models.Request
{
    /// <summary>
    /// SMS request; the constructor passes the credentials to BaseTokenDataModel, and the
    /// properties below are set afterwards.
    /// </summary>
    public class SendSMSModel : BaseTokenDataModel
    {
        #region Constructors

        public SendSMSModel(string userName, string password)
            : base(userName, password)
        {
        }

        #endregion

        #region Properties

        public string Language { get; set; }

        public string MeetingNumber { get; set; }

        /// <summary>
        /// 本地时区与UTC的偏移（毫秒）
        /// </summary>
        public double Offset { get; set; }

        /// <summary>
        /// 0：会议未开始，1：会议已开始
        /// </summary>
        public int MessagesType { get; set; }

        /// <summary>
        /// 手机号码，逗号分隔
        /// </summary>
        public string PhoneNumbers { get; set; }

        #endregion
    }
}

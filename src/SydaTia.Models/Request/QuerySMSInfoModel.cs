/*
 * An authenticated request for a meeting's SMS information, by meeting number and in the given
 * language. The constructor passes the credentials to the base class.
 */
namespace SydaTia.Models.Request
{
    public class QuerySMSInfoModel : BaseTokenDataModel
    {
        #region Constructors

        public QuerySMSInfoModel(string userName, string password)
            : base(userName, password)
        {
        }

        #endregion

        #region Properties

        public string MeetingNumber { get; set; }

        public string Language { get; set; }

        #endregion
    }
}

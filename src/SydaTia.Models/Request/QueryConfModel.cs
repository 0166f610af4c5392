/*
 * An authenticated request that looks up one meeting by its number. The constructor hands the
 * credentials to BaseTokenDataModel.
 */
namespace SydaTia.Models.Request
{
    public class QueryConfModel : BaseTokenDataModel
    {
        #region Constructors

        public QueryConfModel(string userName, string password)
            : base(userName, password)
        {
        }

        #endregion

        #region Properties

        public string MeetingNumber { get; set; }

        #endregion
    }
}

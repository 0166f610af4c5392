/*
 * An authenticated request for meetings within a time window given as StartTime and EndTime
 * strings. The constructor passes the credentials to BaseTokenDataModel.
 */
namespace SydaTia.Models.Request
{
    public class QueryConfsModel : BaseTokenDataModel
    {
        #region Constructors

        public QueryConfsModel(string userName, string password)
            : base(userName, password)
        {
        }

        #endregion

        #region Properties

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        #endregion
    }
}

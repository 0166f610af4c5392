/*
 * An authenticated, paged query for rooms and their meetings within a time window. It can be
 * narrowed by expected time, duration and NumberParticipant.
 */
namespace SydaTia.Models.Request
{
    public class QueryRoomsWithConfsModel : BaseTokenDataModel
    {
        #region Constructors

        public QueryRoomsWithConfsModel(string userName, string password)
            : base(userName, password)
        {
        }

        #endregion

        #region Properties

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public string ExpectedTime { get; set; }

        /// <summary>
        /// Nullable, so a request can leave the duration unset. PageNo and PageSize always hold a
        /// value, which is zero by default.
        /// </summary>
        public int? Duration { get; set; }

        public int PageNo { get; set; }

        public int PageSize { get; set; }

        public string NumberParticipant { get; set; }

        #endregion
    }
}

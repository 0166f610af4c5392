/*
 * An authenticated request for the meetings of one room between StartTime and EndTime. Both times
 * are kept as strings, so formatting them is up to the caller.
 */
namespace SydaTia.Models.Request
{
    public class QueryConfsByRoomIDModel : BaseTokenDataModel
    {
        #region Constructors

        public QueryConfsByRoomIDModel(string userName, string password)
            : base(userName, password)
        {
        }

        #endregion

        #region Properties

        public string RoomId { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        #endregion
    }
}

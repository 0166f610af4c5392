/*
 * A meeting reservation that extends ConfReservationModel with ConfNumParties, SpanStartAhead and
 * an instant-meeting flag. The credentials pass straight through to the base constructor.
 */
namespace SydaTia.Models.Request
{
    public class ShareUserConfReservationModel : ConfReservationModel
    {
        #region Constructors
        public ShareUserConfReservationModel(string userName, string password)
            : base(userName, password)
        {
        }
        #endregion
        #region Properties
        public int ConfNumParties { get; set; }
        public int SpanStartAhead { get; set; }
        /// <summary>
        /// 1：即时会议
        /// </summary>
        public int IsInstantMeeting { get; set; }
        #endregion
    }
}

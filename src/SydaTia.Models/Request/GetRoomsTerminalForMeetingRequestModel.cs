/*
 * Token-bearing request with one string, ConfNo, the same name
 * CancelRoomsTerminalInvitationRequestModel uses.
 */
namespace SydaTia.Models.Request
{
    public class GetRoomsTerminalForMeetingRequestModel:BaseTokenDataModel
    {
        #region Constructors
        public GetRoomsTerminalForMeetingRequestModel() { }

        public GetRoomsTerminalForMeetingRequestModel(string userName, string pswd)
            : base(userName, pswd)
        {
        }
        #endregion
        #region Properties
        public string ConfNo { get; set; }
        #endregion Properties
    }
}

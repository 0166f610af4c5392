/*
 * Token-bearing request with two plain strings, ConfNo and Registrationcodes, sent under the
 * serializer's default names with no renaming.
 */
namespace SydaTia.Models.Request
{
    public class CancelRoomsTerminalInvitationRequestModel : BaseTokenDataModel
    {
        #region Constructors

        public CancelRoomsTerminalInvitationRequestModel() { }

        public CancelRoomsTerminalInvitationRequestModel(string userName, string pswd)
            : base(userName, pswd)
        {
        }
        #endregion

        #region Properties
        public string ConfNo { get; set; }
        public string Registrationcodes { get; set; }
        #endregion Properties
    }
}

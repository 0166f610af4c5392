/*
 * An authenticated request that invites meeting-room terminals into the meeting numbered ConfNo.
 * Data holds one InviteRoomsProItem per terminal, each with its code and auto-call flag.
 */
using System.Collections.Generic;

namespace SydaTia.Models.Request
{
    public class InviteRoomsTerminalRequestModel : BaseTokenDataModel
    {
        #region Constructors

        public InviteRoomsTerminalRequestModel(string userName, string password)
            : base(userName, password)
        {
        }

        #endregion

        #region Properties

        public string ConfNo { get; set; }

        public List<InviteRoomsProItem> Data { get; set; }

        #endregion
    }
}

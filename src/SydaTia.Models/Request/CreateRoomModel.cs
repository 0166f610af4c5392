/*
 * Token-bearing request with one integer, RoomParties; credentials come through the two-argument
 * constructor.
 */
namespace SydaTia.Models.Request
{
    public class CreateRoomModel:BaseTokenDataModel
    {
        #region Constructors

        public CreateRoomModel() { }

        public CreateRoomModel(string userName, string password)
            : base(userName, password)
        {
        }
        #endregion

        #region Properties
        public int RoomParties { get; set; }
        #endregion
    }
}

/*
 * Reuses GetAvailableRoomsModel's start time, duration, BeforeTime and token, and adds the string
 * ConfNumber.
 */
namespace SydaTia.Models.Request
{
    public class GetLeftConcurrentCountModel:GetAvailableRoomsModel
    {
        #region Constructors
        public GetLeftConcurrentCountModel() { }
        public GetLeftConcurrentCountModel(string userName, string pswd)
            : base(userName, pswd)
        {
        }
        #endregion Constructors

        #region Properties
        public string ConfNumber { get; set; }
        #endregion Properties
    }
}

/*
 * Token-bearing request with a string start time and two integers, Duration and BeforeTime.
 * GetLeftConcurrentCountModel reuses all three by inheritance.
 */
namespace SydaTia.Models.Request
{
    public class GetAvailableRoomsModel: BaseTokenDataModel
    {
        #region Constructors

        public GetAvailableRoomsModel() { }

        public GetAvailableRoomsModel(string userName, string pswd)
            : base(userName, pswd)
        {
        }
        #endregion

        #region Properties
        public string StartTime{get;set;}
        public int Duration{get;set;}
        public int BeforeTime { get; set; }
        #endregion
    }
}

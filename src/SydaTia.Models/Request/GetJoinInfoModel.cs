/*
 * Signs a meeting number with a fixed key segment and a caller-set TimeStamp through
 * BaseTokenDataModel.MD5Hash, rehashing on every Token read.
 */
namespace SydaTia.Models.Request
{
    public class GetJoinInfoModel
    {
        public string MeetingNumber { get; set; }
        public string TimeStamp { get; set; }
        public string Token
        {
            get
            {
                return BaseTokenDataModel.MD5Hash(MeetingNumber + "|YOUR_VIRTUAL_USER_AUTH_KEY|" + TimeStamp);
            }
        }
    }
}

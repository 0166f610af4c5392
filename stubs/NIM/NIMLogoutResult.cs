// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM
{
    /// <summary>Result passed to ClientAPI.LogoutResultDelegate.</summary>
    public class NIMLogoutResult
    {
        public ResponseCode Code { get; set; }
    }
}

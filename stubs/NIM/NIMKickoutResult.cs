// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM
{
    /// <summary>Result passed to ClientAPI.KickoutResultHandler.</summary>
    public class NIMKickoutResult
    {
        public NIMClientType ClientType { get; set; }
        public NIMKickReason KickReason { get; set; }
    }
}

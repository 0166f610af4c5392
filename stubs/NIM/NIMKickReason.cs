// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM
{
    /// <summary>Why this client was kicked out (only printed by SydaTia).</summary>
    public enum NIMKickReason
    {
    }
}

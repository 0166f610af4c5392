// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM
{
    /// <summary>Why this client was kicked out (only printed by SydaTia).</summary>
    public enum NIMKickReason
    {
        /// <summary>The account logged in on another client (the stand-in's only reason).</summary>
        kNIMKickReasonLoggedInElsewhere = 1
    }
}

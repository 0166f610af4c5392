// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM
{
    /// <summary>Kind of client that kicked this one out (only printed by SydaTia).</summary>
    public enum NIMClientType
    {
        /// <summary>A desktop client (the stand-in's only kind).</summary>
        kNIMClientTypeDesktop = 1
    }
}

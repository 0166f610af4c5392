// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM
{
    /// <summary>A received message.</summary>
    public class NIMReceivedMessage
    {
        public NIMIMMessage MessageContent { get; set; }
    }
}

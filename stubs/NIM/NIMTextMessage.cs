// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM
{
    /// <summary>Text message.</summary>
    public class NIMTextMessage : NIMIMMessage
    {
        public NIMTextMessage()
        {
            MessageType = NIMMessageType.kNIMMessageTypeText;
        }

        public string TextContent { get; set; }
    }
}

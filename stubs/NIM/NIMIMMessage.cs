// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM
{
    /// <summary>Base of IM messages.</summary>
    public class NIMIMMessage
    {
        public NIMMessageType MessageType { get; protected set; }
        public string SenderID { get; set; }
        public string ReceiverID { get; set; }
        public Session.NIMSessionType SessionType { get; set; }
        public string ClientMsgID { get; set; }

        /// <summary>Server time of the message, ms since 1970-01-01 UTC (ulong, as SydaTia needs).</summary>
        public ulong TimeStamp { get; set; }
        public bool Roaming { get; set; }
        public bool MultiSync { get; set; }
        public bool ServerSaveHistory { get; set; }
        public bool NeedPush { get; set; }
        public bool NeedPushNick { get; set; }
        public string PushContent { get; set; }
    }
}

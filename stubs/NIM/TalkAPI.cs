// Stand-in for the NetEase IM SDK (NIM.TalkAPI): only the members SydaTia calls;
// carried between the clients on one machine through local folders (see Mailbox), no network.
using System;

namespace NIM
{
    /// <summary>
    /// Peer-to-peer messages between the clients logged in on this machine. A message sent to an account reaches
    /// OnReceiveMessageHandler in the client logged in as that account (this process or another; the own account too),
    /// on a pool thread, within about 0.2 s, with SenderID = the sender's account and TimeStamp = the server time at sending.
    /// A message to an account nobody is logged in as waits in its folder and arrives when a client logs in as it.
    /// Nothing is sent when this client is not logged in.
    /// </summary>
    public static class TalkAPI
    {
        public static EventHandler<NIMReceiveMessageEventArgs> OnReceiveMessageHandler { get; set; }

        /// <summary>Sends a message to message.ReceiverID (only the text of a NIMTextMessage is carried).</summary>
        public static void SendMessage(NIMIMMessage message)
        {
            string account = ClientAPI.LoggedInAccount;
            if (message == null || account == null || string.IsNullOrEmpty(message.ReceiverID))
            {
                return;
            }
            Mailbox.Post(account, message);
        }

        /// <summary>Hands a received message to OnReceiveMessageHandler (called by the mailbox of the logged-in account).</summary>
        internal static void Deliver(NIMIMMessage message)
        {
            OnReceiveMessageHandler?.Invoke(null, new NIMReceiveMessageEventArgs(new NIMReceivedMessage { MessageContent = message }));
        }
    }
}

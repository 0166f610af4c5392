// Stand-in for the NetEase IM SDK (NIM.TalkAPI): only the members SydaTia calls; in-process, no network.
using System;
using System.Threading;

namespace NIM
{
    /// <summary>
    /// Peer-to-peer messages: a message to the logged-in account comes back as a received message; others go nowhere.
    /// </summary>
    public static class TalkAPI
    {
        public static EventHandler<NIMReceiveMessageEventArgs> OnReceiveMessageHandler { get; set; }

        public static void SendMessage(NIMIMMessage message)
        {
            string account = ClientAPI.LoggedInAccount;
            if (message == null || account == null || message.ReceiverID != account)
            {
                return;
            }

            NIMIMMessage received = message.Copy();
            received.SenderID = account;
            received.TimeStamp = ClientAPI.ServerTimeNow();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                OnReceiveMessageHandler?.Invoke(null, new NIMReceiveMessageEventArgs(new NIMReceivedMessage { MessageContent = received }));
            });
        }
    }
}

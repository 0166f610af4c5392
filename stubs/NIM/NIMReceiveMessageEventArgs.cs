// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
using System;

namespace NIM
{
    /// <summary>Arguments of TalkAPI.OnReceiveMessageHandler.</summary>
    public class NIMReceiveMessageEventArgs : EventArgs
    {
        public NIMReceiveMessageEventArgs(NIMReceivedMessage message)
        {
            Message = message;
        }

        public NIMReceivedMessage Message { get; private set; }
    }
}

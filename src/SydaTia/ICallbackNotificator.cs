namespace SydaTia
{
    /// <summary>
    /// Receiver of the video SDK's call-out callbacks (H.323 pairing, room-system call, phone call); registered in CallbackRegister
    /// </summary>
    public interface ICallbackNotificator
    {
        /// <summary>
        /// Result of parsing an H.323/SIP pairing code
        /// </summary>
        void ParseH323Callback(int parsingResult);

        /// <summary>
        /// Status of a call to a room system (H.323/SIP)
        /// </summary>
        void CalloutStatusNotifyCallback(int callOutStatus);

        /// <summary>
        /// Status of a phone call-out
        /// </summary>
        void CalloutUserStatusChanged(int phoneStatus, int failedReason);
    }
}

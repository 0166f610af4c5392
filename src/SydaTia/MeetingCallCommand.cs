/*
 * Holds one call command and converts it to and from the IM text form "session~type~meeting", with
 * "~password" appended when a password is set. The type travels as its CallType name, and any text
 * that cannot be parsed leaves the command as InvalidCallType.
 */
using System;
using System.Linq;


namespace SydaTia
{
    /*
     * Calling command, need to send to other side via IM
     */
    public class MeetingCallCommand
    {
        public MeetingCallCommand()
        {
            // A failed or partial parse leaves this value, which callers use to reject the
            // message.
            CommandType = CallType.InvalidCallType;
        }

        public string SenderID { get; set; }
        public string ReceiverID { get; set; }
        public string SessionID { get; set; }
        public CallType CommandType { get; set; }
        public string MeetingID { get; set; }
        public string MeetingPswd { get; set; }
        /// <summary>
        /// Not part of the text form; the receiver fills it from the IM message timestamp in
        /// milliseconds.
        /// </summary>
        public ulong TimeStamp { get; set; }

        /// <summary>
        /// Parse command to string
        /// </summary>
        public string ToTextMessage()
        {
            // Example: session "s1", type CS, meeting "m1" gives "s1~CS~m1", or "s1~CS~m1~pw" with
            // password "pw".
            if (string.IsNullOrEmpty(MeetingPswd)) // no password
            {
                return String.Format("{0}~{1}~{2}",
                    SessionID,
                    Enum.GetName(typeof(CallType), CommandType),
                    MeetingID);
            }
            else
            {
                return String.Format("{0}~{1}~{2}~{3}",
                    SessionID,
                    Enum.GetName(typeof(CallType), CommandType),
                    MeetingID,
                    MeetingPswd);
            }
        }

        /// <summary>
        /// Parse from a valid command string
        /// </summary>
        public void ParseMessage(string strMessage)
        {
            if (string.IsNullOrEmpty(strMessage) || string.IsNullOrWhiteSpace(strMessage))
            {
                return;
            }

            // Splitting into at most 4 parts keeps any later '~' inside the password:
            // "s1~CS~m1~p~w" gives password "p~w". Fewer than 3 parts leaves every field
            // unchanged.
            string[] arrParams = strMessage.Split(new[] { '~' }, 4);
            if (arrParams.Length != 3 && arrParams.Length != 4)
            {
                return;
            }

            SessionID = arrParams[0];
            CommandType = StringToCallType(arrParams[1]);
            MeetingID = arrParams[2];
            if (arrParams.Length == 4)
            {
                MeetingPswd = arrParams[3];
            }
        }

        /// <summary>
        /// Convert string to calling type, it must be the valid calling command when ParseMessage is called.
        /// </summary>
        private CallType StringToCallType(string strCall)
        {
            try
            {
                // Enum.Parse also accepts numeric text, so "99" parses to an undefined value that
                // IsDefined then rejects; unknown names throw and also become InvalidCallType.
                CallType type = (CallType)Enum.Parse(typeof(CallType), strCall);
                if (Enum.IsDefined(typeof(CallType), type))
                {                
                    return type;
                }
                else
                {
                    return CallType.InvalidCallType;
                }
            }
            catch (Exception)
            {
                return CallType.InvalidCallType;
            }

        }
    }
}

/*
 * Mutable value type holding one call's status, IM account, session and meeting identifiers, and
 * meeting password.
 */
using SydaTia.Models.Request;

namespace SydaTia
{
    internal struct CallItem
    {
        public CallStatus Status { get; set; }

        public string ImAccid { get; set; }

        public string SessionID { get; set; }

        public string MeetingID { get; set; }

        public string MeetingPswd { get; set; }
    }
}

// Replacement of the Ical.Net 2.x API that SydaTia uses (InviteInMeeting): only the members it calls.
namespace Ical.Net.DataTypes
{
    /// <summary>ATTENDEE: a calendar user address such as "mailto:a@b.c".</summary>
    public class Attendee
    {
        public Attendee(string value)
        {
            Value = value;
        }

        internal string Value { get; }

        /// <summary>Whether a reply is requested (RSVP=TRUE).</summary>
        public bool Rsvp { get; set; }
    }
}

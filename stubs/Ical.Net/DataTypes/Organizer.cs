// Replacement of the Ical.Net 2.x API that SydaTia uses (InviteInMeeting): only the members it calls.
namespace Ical.Net.DataTypes
{
    /// <summary>ORGANIZER: a calendar user address such as "mailto:a@b.c".</summary>
    public class Organizer
    {
        public Organizer(string value)
        {
            Value = value;
        }

        internal string Value { get; }
    }
}

// Replacement of the Ical.Net 2.x API that SydaTia uses (InviteInMeeting): only the members it calls.
using System.Collections.Generic;

namespace Ical.Net
{
    /// <summary>A VCALENDAR object.</summary>
    public class Calendar
    {
        public List<Event> Events { get; } = new List<Event>();

        /// <summary>METHOD, e.g. "PUBLISH"; null leaves it out.</summary>
        public string Method { get; set; }

        /// <summary>PRODID; blank gives the default product id.</summary>
        public string ProductId { get; set; }
    }
}

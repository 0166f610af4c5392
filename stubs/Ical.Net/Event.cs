// Replacement of the Ical.Net 2.x API that SydaTia uses (InviteInMeeting): only the members it calls.
using System;
using System.Collections.Generic;
using Ical.Net.DataTypes;

namespace Ical.Net
{
    /// <summary>A VEVENT component; null properties are left out.</summary>
    public class Event
    {
        /// <summary>UID, unique per event.</summary>
        internal string Uid { get; } = Guid.NewGuid().ToString();

        /// <summary>DTSTAMP: when the event object was created.</summary>
        internal CalDateTime DtStamp { get; } = new CalDateTime(DateTime.UtcNow);

        public string Summary { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }

        /// <summary>CLASS, e.g. "PUBLIC".</summary>
        public string Class { get; set; }
        public CalDateTime Start { get; set; }
        public CalDateTime End { get; set; }
        public Organizer Organizer { get; set; }
        public List<Attendee> Attendees { get; } = new List<Attendee>();
    }
}

// Replacement of the Ical.Net 2.x API that SydaTia uses (InviteInMeeting): only the members it calls.
using System;
using System.Globalization;

namespace Ical.Net.DataTypes
{
    /// <summary>A date-time, written in UTC (local and unspecified times are taken as local).</summary>
    public class CalDateTime
    {
        private readonly DateTime utc;

        public CalDateTime(DateTime value)
        {
            utc = value.Kind == DateTimeKind.Utc ? value : value.ToUniversalTime();
        }

        /// <summary>The iCalendar UTC form, e.g. 20240131T083000Z.</summary>
        public override string ToString()
        {
            return utc.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
        }
    }
}

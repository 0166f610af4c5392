// Replacement of the Ical.Net 2.x API that SydaTia uses (InviteInMeeting): only the members it calls.
using System.IO;
using System.Text;

namespace Ical.Net.Serialization.iCalendar.Serializers
{
    /// <summary>
    /// Writes a Calendar as RFC 5545 text: CRLF line ends, TEXT values escaped, lines folded at 75 octets.
    /// </summary>
    public class CalendarSerializer
    {
        private const string DefaultProductId = "-//SydaTia//Ical.Net stand-in//EN";

        /// <summary>Writes the calendar to the stream in the given encoding (no byte order mark) and flushes it; the stream stays open.</summary>
        public void Serialize(Calendar calendar, Stream stream, Encoding encoding)
        {
            var text = new StringBuilder();
            Line(text, encoding, "BEGIN", "VCALENDAR");
            Line(text, encoding, "PRODID", Escape(string.IsNullOrWhiteSpace(calendar.ProductId) ? DefaultProductId : calendar.ProductId));
            Line(text, encoding, "VERSION", "2.0");
            Line(text, encoding, "METHOD", calendar.Method);
            foreach (Event evt in calendar.Events)
            {
                Line(text, encoding, "BEGIN", "VEVENT");
                Line(text, encoding, "UID", Escape(evt.Uid));
                Line(text, encoding, "DTSTAMP", evt.DtStamp.ToString());
                Line(text, encoding, "DTSTART", evt.Start?.ToString());
                Line(text, encoding, "DTEND", evt.End?.ToString());
                Line(text, encoding, "SUMMARY", Escape(evt.Summary));
                Line(text, encoding, "LOCATION", Escape(evt.Location));
                Line(text, encoding, "DESCRIPTION", Escape(evt.Description));
                Line(text, encoding, "CLASS", evt.Class);
                Line(text, encoding, "ORGANIZER", evt.Organizer?.Value);
                foreach (var attendee in evt.Attendees)
                {
                    Line(text, encoding, attendee.Rsvp ? "ATTENDEE;RSVP=TRUE" : "ATTENDEE", attendee.Value);
                }
                Line(text, encoding, "END", "VEVENT");
            }
            Line(text, encoding, "END", "VCALENDAR");

            byte[] bytes = encoding.GetBytes(text.ToString());
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        /// <summary>Escapes a TEXT value: backslash, semicolon, comma and line breaks.</summary>
        private static string Escape(string value)
        {
            return value?.Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,")
                .Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
        }

        /// <summary>Appends "name:value" CRLF, folded so no line exceeds 75 octets; a null value writes nothing.</summary>
        private static void Line(StringBuilder text, Encoding encoding, string name, string value)
        {
            if (value == null)
            {
                return;
            }

            string line = name + ":" + value;
            int octets = 0;
            for (int i = 0; i < line.Length;)
            {
                int length = char.IsSurrogatePair(line, i) ? 2 : 1;
                int size = encoding.GetByteCount(line.Substring(i, length));
                if (octets + size > 75)
                {
                    text.Append("\r\n ");
                    octets = 1;
                }
                text.Append(line, i, length);
                octets += size;
                i += length;
            }
            text.Append("\r\n");
        }
    }
}

// Stand-in for the Outlook interop types SydaTia uses (InviteInMeeting.StartOutlookMeeting); there is no Outlook here.
using System;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>Appointment made by Application.CreateItem: holds the values set on it.</summary>
    internal class Appointment : AppointmentItem
    {
        public string Subject { get; set; }
        public OlMeetingStatus MeetingStatus { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Body { get; set; }
        public string Location { get; set; }
        public Inspector GetInspector { get; } = new AppointmentInspector();
    }
}

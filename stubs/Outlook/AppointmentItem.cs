// Stand-in for the Outlook interop types SydaTia uses (InviteInMeeting.StartOutlookMeeting); there is no Outlook here.
using System;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>A calendar appointment.</summary>
    public interface AppointmentItem
    {
        string Subject { get; set; }
        OlMeetingStatus MeetingStatus { get; set; }
        DateTime Start { get; set; }
        DateTime End { get; set; }
        string Body { get; set; }
        string Location { get; set; }
        Inspector GetInspector { get; }
    }
}

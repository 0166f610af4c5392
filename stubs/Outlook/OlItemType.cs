// Stand-in for the Outlook interop types SydaTia uses (InviteInMeeting.StartOutlookMeeting); there is no Outlook here.
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olAppointmentItem = 1
    }
}

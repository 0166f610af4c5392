// Stand-in for the Outlook interop types SydaTia uses (InviteInMeeting.StartOutlookMeeting); there is no Outlook here.
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>Inspector of an Appointment: nothing to show, as there is no Outlook here.</summary>
    internal class AppointmentInspector : Inspector
    {
        public void Activate()
        {
        }
    }
}

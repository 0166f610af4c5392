// Stand-in for the Outlook interop types SydaTia uses (InviteInMeeting.StartOutlookMeeting); there is no Outlook here.
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>The Outlook application.</summary>
    public class Application
    {
        /// <summary>Creates a new appointment holding the values set on it.</summary>
        public object CreateItem(OlItemType itemType)
        {
            return new Appointment();
        }
    }
}

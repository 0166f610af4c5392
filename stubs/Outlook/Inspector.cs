// Stand-in for the Outlook interop types SydaTia uses (InviteInMeeting.StartOutlookMeeting); there is no Outlook here.
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>The window showing an item.</summary>
    public interface Inspector
    {
        void Activate();
    }
}

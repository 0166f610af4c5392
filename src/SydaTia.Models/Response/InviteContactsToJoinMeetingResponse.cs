/*
 * Adds nothing to SimpleResult, so only status and messages are read.
 */
namespace SydaTia.Models.Response
{
    public class InviteContactsToJoinMeetingResponse : SimpleResult
    {
    }
}

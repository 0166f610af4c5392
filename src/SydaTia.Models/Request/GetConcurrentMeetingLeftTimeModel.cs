/*
 * Carries only a meeting number, with no token or timestamp of its own.
 */
namespace SydaTia.Models.Request
{
    public class GetConcurrentMeetingLeftTimeModel
    {
        #region Properties
        public string MeetingNumber { get; set; }
        #endregion Properties
    }
}

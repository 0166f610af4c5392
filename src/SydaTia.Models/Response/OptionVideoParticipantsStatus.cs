/*
 * Same 1/2 coding as the host option; zero matches no member.
 */
namespace SydaTia.Models.Response
{
    /// <summary>
    /// 入会时是否开启参会者视频
    /// </summary>
    public enum OptionVideoParticipantsStatus
    {
        Yes = 1,
        No = 2
    }
}

/*
 * Meeting lifecycle states, numbered to match the integer conf_status values in responses.
 */
namespace SydaTia.Models.Response
{
    /// <summary>
    /// 会议状态（conf_status）
    /// </summary>
    public enum ConfStatus
    {
        Start = 0,
        Progressing = 1,
        Ended = 2,
        Cancelled = 3
    }
}

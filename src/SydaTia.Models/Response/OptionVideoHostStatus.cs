/*
 * Coded 1 for on and 2 for off, so zero matches no member.
 */
namespace SydaTia.Models.Response
{
    /// <summary>
    /// 入会时是否开启主持人视频
    /// </summary>
    public enum OptionVideoHostStatus
    {
        Yes = 1,
        No = 2
    }
}

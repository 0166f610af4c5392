/*
 * A yes/no flag coded 0 and 1, unlike the video options' 1/2.
 */
namespace SydaTia.Models.Response
{
    /// <summary>
    /// 是否允许在主持人之前入会
    /// </summary>
    public enum OptionJbhStatus
    {
        No = 0,
        Yes = 1
    }
}

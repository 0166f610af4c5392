/*
 * Room visibility flag: the server sends 0 for public and 1 for hidden.
 */
namespace SydaTia.Models.Response
{
    /// <summary>
    /// 会议室公开或隐藏
    /// </summary>
    public enum ShareFlagType
    {
        Public = 0,
        Hidden = 1
    }
}

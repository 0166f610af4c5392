/*
 * Looks up a meeting by number and language. It declares no constructor, so it relies on a
 * parameterless BaseTokenDataModel constructor.
 */
namespace SydaTia.Models.Request
{
    /// <summary>
    /// 未登录时查询会议（loginName 为空）
    /// </summary>
    public class QueryConfWithoutLoginModel : BaseTokenDataModel
    {
        #region Properties

        public string MeetingNumber { get; set; }

        public string Language { get; set; }

        #endregion
    }
}

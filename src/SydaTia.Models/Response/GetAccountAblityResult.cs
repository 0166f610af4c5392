namespace SydaTia.Models.Response
{
    /// <summary>
    /// 会议主持人账号的能力
    /// </summary>
    public class GetAccountAblityResult : DataModel
    {
    }
}

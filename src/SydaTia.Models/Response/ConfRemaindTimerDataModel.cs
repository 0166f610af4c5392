namespace SydaTia.Models.Response
{
    /// <summary>
    /// 会议结束提醒（status、remaind_time：距提醒的秒数、excess_time：提醒时剩余分钟数）
    /// </summary>
    public class ConfRemaindTimerDataModel : ConfRemaindTimeResult
    {
    }
}

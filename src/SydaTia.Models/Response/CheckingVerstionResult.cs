namespace SydaTia.Models.Response
{
    /// <summary>
    /// 版本检查结果
    /// </summary>
    public class CheckingVerstionResult : ResultWithData<VersionDataModel>
    {
    }
}

namespace SydaTia.Models.Response
{
    /// <summary>
    /// 接口返回数据（data）的基类
    /// </summary>
    public class DataModel
    {
    }
}

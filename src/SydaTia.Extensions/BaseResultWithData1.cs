using SydaTia.Models.Response;

namespace SydaTia.Extensions
{
    /// <summary>
    /// 带数据（data1）的返回结果
    /// </summary>
    public class BaseResultWithData1<T> : SimpleResult
    {
        #region Properties
        /// <summary>
        /// Payload carried in addition to the fields inherited from SimpleResult.
        /// </summary>
        public T Data1 { get; set; }
        #endregion
    }
}

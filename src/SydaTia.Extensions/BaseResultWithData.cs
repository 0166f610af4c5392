/*
 * A generic result that adds a typed Data payload to the status and message that SimpleResult
 * carries.
 */
using SydaTia.Models.Response;

namespace SydaTia.Extensions
{
    /// <summary>
    /// 带数据（data）的返回结果
    /// </summary>
    public class BaseResultWithData<T> : SimpleResult
    {
        #region Properties
        public T Data { get; set; }
        #endregion
    }
}

/*
 * Carries a UI-level business error; the message is passed unchanged to RalbeVikException.
 */
using SydaTia.Service;

namespace SydaTia
{
    /// <summary>
    /// 界面业务异常（Message 为资源键或提示文字）。
    /// </summary>
    public class RalbeVikUIBizException : RalbeVikException
    {
        public RalbeVikUIBizException(string message)
            : base(message)
        {
        }
    }
}

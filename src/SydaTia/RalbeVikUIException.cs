/*
 * Carries a UI error; the constructor forwards the message unchanged to RalbeVikException.
 */
using SydaTia.Service;

namespace SydaTia
{
    /// <summary>
    /// 界面异常（Message 为资源键或提示文字）。
    /// </summary>
    public class RalbeVikUIException : RalbeVikException
    {
        public RalbeVikUIException(string message)
            : base(message)
        {
        }
    }
}

/*
 * The detail payload of an IM call event log, listing the users who were called.
 */
using System.Collections.Generic;

namespace SydaTia
{
    /// <summary>
    /// IM呼叫事件日志的详细内容
    /// </summary>
    public class IMLogModel
    {
        public List<string> CalledUsers { get; set; }
    }
}

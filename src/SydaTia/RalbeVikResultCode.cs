namespace SydaTia
{
    /// <summary>
    /// 平台接口返回的状态码（响应中的 status 字符串）
    /// </summary>
    public enum RalbeVikResultCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        RALBEVIK_SUCCESS = 100,

        /// <summary>
        /// 会议正在进行中
        /// </summary>
        CONF_STATUS_IS_CPASSING = 105,
    }
}

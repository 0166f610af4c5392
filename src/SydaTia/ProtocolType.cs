namespace SydaTia
{
    /// <summary>
    /// 通过协议链接（--url）启动时的操作类型，存于 ProtocolModel.ProtocolType（0 为无）
    /// </summary>
    public static class ProtocolType
    {
        /// <summary>
        /// 开始会议（/start?）
        /// </summary>
        public const int Start = 1;

        /// <summary>
        /// 加入会议（/join?）
        /// </summary>
        public const int Join = 2;

        /// <summary>
        /// 自动登录后进入会议（/appsso?）
        /// </summary>
        public const int AutoLoginThenPassMeeting = 3;

        /// <summary>
        /// 打开入会页面（/launch）
        /// </summary>
        public const int LaunchJoinWindow = 4;
    }
}

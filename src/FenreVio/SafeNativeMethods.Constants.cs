namespace FenreVio
{
    /// <summary>
    /// 视频SDK的返回值、状态值及回调中的原因代码
    /// </summary>
    public static partial class SafeNativeMethods
    {
        #region Return values

        /// <summary>
        /// 开始/加入会议成功
        /// </summary>
        public const int SUCCESS = 0;

        /// <summary>
        /// StartPushLiveStream 的返回值
        /// </summary>
        public enum StartPushLiveStreamResult
        {
            /// <summary>
            /// Shares the value 0 with the SUCCESS constant above; the enum only types the
            /// StartPushLiveStream return.
            /// </summary>
            SUCCESS = 0,
        }
        #endregion

        #region Login status (LoginCallback)

        /// <summary>
        /// Only 0 and 2 are named; a LoginCallback status outside these is not handled by a
        /// constant here.
        /// </summary>
        public const int SDK_LN_Unlogin = 0;
        public const int SDK_LN_Logined = 2;
        #endregion

        #region Authentication result (CallbackDelegateAuthenticationReturn)

        /// <summary>
        /// 尚无认证结果（应用内部使用的初始值）
        /// </summary>
        public const int SDKAUTHRESULT_UNAUTHENTICATED = -1;
        /// <summary>
        /// Callback values run 0 to 7; the -1 above is only the app's start value, so it must stay
        /// outside this range.
        /// </summary>
        public const int SDKAUTHRESULT_SUCCESS = 0;
        public const int SDKAUTHRESULT_CONNECT_TIMEOUT = 1;
        public const int SDKAUTHRESULT_CONNECT_ERROR = 2;
        public const int SDKAUTHRESULT_ACCESSSERVER_TIMEOUT = 3;
        public const int SDKAUTHRESULT_ACCESSSERVER_ERROR = 4;
        public const int SDKAUTHRESULT_NETWORK_ERROR = 5;
        public const int SDKAUTHRESULT_HTTPRESP_ERROR = 6;
        public const int SDKAUTHRESULT_WEBAPI_ERROR = 7;
        #endregion

        #region Share status (ShareStatusCallback)

        /// <summary>
        /// 自己结束共享（ShareStatus.SelfSendEnd）
        /// </summary>
        public const int SHARESTATUS_END = 1;
        #endregion

        #region Increase duration and capacity button

        /// <summary>
        /// Visibility flag for the button: only 0 and 1 are defined.
        /// </summary>
        public const int INCREASEDURATIONANDCAPACITYBTN_INVISIBLE = 0;
        public const int INCREASEDURATIONANDCAPACITYBTN_VISIBLE = 1;
        #endregion

        #region Meeting failed reasons (MEETING_STATUS_FAILED)

        /// <summary>
        /// Values must match the reasons reported with MEETING_STATUS_FAILED; the numbering has
        /// gaps (25, 26, 30 to 49 and so on), so do not renumber or fill them.
        /// </summary>
        public const int FALID_BY_NETWORKERR = 1;
        public const int FALID_BY_RECONNECTERR = 2;
        public const int FALID_BY_MMRERR = 3;
        public const int FALID_BY_PASSWORDERR = 4;
        public const int FALID_BY_SESSIONERR = 5;
        public const int FALID_BY_MEEINGOVER = 6;
        public const int FALID_BY_MEETINGNOTSTART = 7;
        public const int FALID_BY_MEETINFONOTEXIST = 8;
        public const int FALID_BY_MEETINGUSERFULL = 9;
        public const int FALID_BY_CAPABILITY = 10;
        public const int FALID_BY_NOMMR = 11;
        public const int FALID_BY_CONFLOCKED = 12;
        public const int FAILID_BY_ATTENDEE_JLFAILED = 13;
        public const int FA_BY_ATTENDEEJOINBEFOREHOST = 14;
        public const int FALID_BY_CANNOT_EMIT_WEBREQUEST = 15;
        public const int FALID_BY_CAN_NOT_START_IN_TOKEN_EXPIRED = 16;
        public const int FALID_BY_VIDEO_ERR = 17;
        public const int FALID_BY_AUDIO_AUTOSTARTERR = 18;
        public const int FALID_BY_WEBINAR_REGISTER_FULL = 19;
        public const int FALID_BY_WEBINAR_HOSTREGISTER = 20;
        public const int FALID_BY_WEBINAR_PANELISTREGISTER = 21;
        public const int FALID_BY_WEBINAR_DENIED_EMAIL = 22;
        public const int FALID_BY_WEB_AUTHENTICATION = 23;
        public const int FALID_BY_ZC_CERTIFICATE_Changed = 24;
        /// <summary>
        /// 25 and 26 have no constant; such a reason matches none of these names.
        /// </summary>
        public const int FALID_BY_PERSONALMEETINGVANITY_NOTEXIST = 27;
        public const int FALID_BY_WEBINARHAVE_SAMEEMAIL = 28;
        public const int FALID_BY_NOT_ALLOWHOSTSTARTMEETING = 29;
        /// <summary>
        /// Values jump to 50 and then 60; keep them as they are.
        /// </summary>
        public const int FALID_BY_WRITE_CONFIGFILE = 50;
        public const int FALID_REASON_HTTP_JOIN_P2P_MEETINGS = 60;
        public const int FALID_REASON_ATTENDEE_JOIN_REMOVE = 61;
        #endregion

        #region Meeting ended reasons (MEETING_STATUS_ENDED; 0 = left by self)

        /// <summary>
        /// Reason 0 (left by self) has no constant; only 1 to 7 are named.
        /// </summary>
        public const int ENDED_BY_KICK = 1;
        public const int ENDED_BY_HOSTEND = 2;
        public const int ENDED_BY_JBHTIMEOUT = 3;
        public const int ENDED_BY_NOATTEE = 4;
        public const int ENDED_BY_ANOTHERMEETINGSTART = 5;
        public const int ENDED_BY_FREEMEETINGTP = 6;
        public const int ENDED_BY_NETWORKBROKEN = 7;
        #endregion
    }
}

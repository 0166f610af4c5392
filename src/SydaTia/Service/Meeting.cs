/*
 * Wraps the native meeting SDK behind a lazily initialized shared instance. Initialize stores the
 * language and callbacks, then Init starts the SDK, applies proxy settings from
 * ProxyModel.Instance, authenticates with the Config credentials and registers the callbacks.
 * Nearly every meeting operation first runs MakeSureSDKInitialized, which repeats Init with the
 * stored language and callbacks while the SDK is not marked ready, and throws RalbeVikSDKException
 * when that fails. ReleaseSDK clears the ready flag and language, so the next guarded call
 * re-initializes through the default language branch.
 */
namespace SydaTia.Service
{
    using FenreVio;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;

    public class Meeting : IDisposable
    {
        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created eagerly, but the constructor is public, so any other instance keeps its own
        /// ready flag, language and callbacks.
        /// </summary>
        private static Meeting _instance = new Meeting();
        public Meeting()
        {
        }

        public static Meeting SharedInstance
        {
            get { return _instance; }
        }

        private string _language;

        public bool Initialized
        {
            get { return VideoSdkInitialized; }
        }

        /// <summary>
        /// Set by Initialize, MakeSureSDKInitialized or SetAuthSdkSuccess, and cleared only by
        /// ReleaseSDK; Dispose leaves it unchanged.
        /// </summary>
        private bool VideoSdkInitialized = false;

        /// <summary>
        /// Kept in fields so a later re-initialization through MakeSureSDKInitialized can register
        /// the callbacks again without the caller passing them.
        /// </summary>
        private SafeNativeMethods.MeetingStatusChangedCallback _MeetingStatusChangedCallback;
        private SafeNativeMethods.CallbackDelegateAuthenticationReturn _authReturn;
        private SafeNativeMethods.CallbackDelegateOnRecording2MP4Done _onRecordDone;
        private SafeNativeMethods.CallbackDelegateRecording2MP4Processing _recordConvertProcessing;


        /// <summary>
        /// Marks the SDK ready without calling Init, so guarded calls skip re-initialization from
        /// then on.
        /// </summary>
        public void SetAuthSdkSuccess()
        {
            VideoSdkInitialized = true;
        }

        /// <summary>
        /// A null argument keeps the previously stored callback; whichever callback is stored is
        /// registered with the SDK at once.
        /// </summary>
        public void SetAuthReturnCallback(SafeNativeMethods.CallbackDelegateAuthenticationReturn authReturn)
        {
            if (authReturn != null)
                _authReturn = authReturn;
            if (_authReturn != null)
                SafeNativeMethods.SetAuthenticationReturn(_authReturn);
        }

        /// <summary>
        /// Null callbacks leave earlier stored ones in place, so a second call can change only the
        /// language. The returned code comes from Init: a non-zero InitializeSDK code, otherwise
        /// the AuthSdk code, and the SDK counts as ready only when it is zero.
        /// </summary>
        public int Initialize(string language, 
            SafeNativeMethods.MeetingStatusChangedCallback meetingStatusFunc, 
            SafeNativeMethods.CallbackDelegateAuthenticationReturn authReturn = null,
            SafeNativeMethods.CallbackDelegateOnRecording2MP4Done recordDone = null,
            SafeNativeMethods.CallbackDelegateRecording2MP4Processing recordConvertProcessing = null)
        {
            _language = language;
            if (meetingStatusFunc != null)
            {
                _MeetingStatusChangedCallback = meetingStatusFunc;
            }

            if (authReturn != null)
            {
                _authReturn = authReturn;
            }

            if (recordDone != null)
            {
                _onRecordDone = recordDone;
            }
            if (recordConvertProcessing != null)
            {
                _recordConvertProcessing = recordConvertProcessing;
            }
            int errcode = Init(_language);
            VideoSdkInitialized = (errcode == 0);

            return errcode;
        }

        private int Init(string language)
        {

            // Matching is case-sensitive: "zh-cn" gives 2, "zh-tw" 3 and "en-us" 1, while anything
            // else, including "zh-CN", null, or the empty string left by ReleaseSDK, gives 1 with
            // the alternate application name.
            int languageId = 0;
            string appName = "drabevik Pro";
            switch (language)
            {
                case "zh-cn":
                    languageId = 2;
                    break;
                case "zh-tw":
                    languageId = 3;
                    break;
                case "en-us":
                    languageId = 1;
                    break;
                default:
                    languageId = 1;
                    appName = "SelnoVias Pro";
                    break;
            }
            // A non-zero code returns at once, skipping proxy setup, authentication and callback
            // registration.
            int ret = SafeNativeMethods.InitializeSDK(IntPtr.Zero, 0, 0, appName, Config.SupportUrl, languageId);
            if (ret != 0)
            {
                logger.Error("failed to init video SDK, error code = " + ret.ToString());
                return ret;
            }

            bool useIESettings = true;
            string proxyServer = null;
            int proxyPort = 0;

            // Without a ProxyModel instance the defaults stand: useIESettings true, no server,
            // port 0. A setting type outside 0 to 2 also leaves these defaults.
            if (ProxyModel.Instance != null)
            {
                //0 使用对接方设置；1 使用浏览器设置；2 使用用户自定义配置
                if (ProxyModel.Instance.ProxySettingType == ProxyModel.enumProxySettingType.dontUseProxy)
                {
                    useIESettings = false;
                }
                else if (ProxyModel.Instance.ProxySettingType == ProxyModel.enumProxySettingType.useIESetting)
                {
                    useIESettings = true;
                }
                else if (ProxyModel.Instance.ProxySettingType == ProxyModel.enumProxySettingType.userSetting)
                {
                    useIESettings = false;
                    proxyServer = ProxyModel.Instance.ProxyAddress;
                    if (!string.IsNullOrEmpty(ProxyModel.Instance.ProxyPort))
                    {
                        // A port that does not parse leaves proxyPort at 0, because TryParse
                        // writes 0 on failure.
                        int.TryParse(ProxyModel.Instance.ProxyPort, out proxyPort);
                    }
                }

                // Proxy credentials are passed whenever a model exists, whatever setting type it
                // holds.
                SafeNativeMethods.SetProxyAuthentication(ProxyModel.Instance.ProxyUserName, ProxyModel.Instance.ProxyPassword);
            }
            SafeNativeMethods.SetProxy(useIESettings, proxyServer, proxyPort);

            if (_authReturn != null)
            {
                SafeNativeMethods.SetAuthenticationReturn(_authReturn);
            }

            //认证SDK文件
            ret = SafeNativeMethods.AuthSdk(Config.RalbeVikSDKChannelID, Config.RalbeVikSDKKey);

            // An authentication failure is only logged: the code is still returned and the
            // remaining callbacks still registered, while callers mark the SDK ready only for a
            // zero code.
            if (ret != (int)AuthSdkErrorCode.AUTHSDKERROR_SUCC)
            {
                logger.Error("Failed to auth SDK：" + ret.ToString());
            }

            // The status callback is registered even when null, unlike the two recording
            // callbacks, which are skipped while unset.
            SafeNativeMethods.SetOnMeetingStatusChangedFunc(_MeetingStatusChangedCallback);
            if (_onRecordDone != null)
                SafeNativeMethods.SetOnRecording2MP4Done(_onRecordDone);

            if (_recordConvertProcessing != null)
                SafeNativeMethods.SetOnRecording2MP4ProcessingFunc(_recordConvertProcessing);
            return ret;
        }

        /// <summary>
        /// Retries Init with the last language while the SDK is not ready and throws with the Init
        /// code on failure. It then forces the invite and webcast-info buttons visible, since those
        /// calls only work after InitializeSDK succeeds, so an earlier
        /// EnableInviteButtonOnMeetingUI(false) is undone by the next guarded call.
        /// </summary>
        private void MakeSureSDKInitialized()
        {
            int ret = 0;
            if (!VideoSdkInitialized)
            {
                ret = Init(_language);
                VideoSdkInitialized = (ret == 0);

            }
            if (!VideoSdkInitialized)
            {
                throw new RalbeVikSDKException(ret.ToString(CultureInfo.InvariantCulture));
            }

            //如果Meetingh话款未显示，设置邀请按钮可以显示，因为要在调用初始化方法mesdk.InitializeSDK()成功之后才能访问接口，只好在此进行该操作
            SafeNativeMethods.EnableInviteButtonOnMeetingUI(true);
            SafeNativeMethods.SetVisibilityOfViewWebcastInfoButtons(true);
        }


        public bool StartMeeting(string userId, string username, string token, string meetingNo, string cuid, 
            string zak = null)
        {
            MakeSureSDKInitialized();

            int ret = 0;

            // A logged-in session starts the meeting with only the number, cuid and display name;
            // userId, token and zak are used only on the other path.
            if (App.VideoSdkLoginStatus == SafeNativeMethods.SDK_LN_Logined)
            {
                ret = SafeNativeMethods.LoggedInUserStartMeeting2(meetingNo, cuid, username);
            }
            else
            {
                ret = SafeNativeMethods.StartMeeting(userId, username, token, meetingNo, cuid, zak);
            }

            // Returns true or throws, never false.
            if (ret != SafeNativeMethods.SUCCESS)
            {
                logger.Error("failed to start meeting, error = " + ret.ToString());
                throw new RalbeVikSDKException(ret.ToString(CultureInfo.InvariantCulture));
            }
            return true;
        }

        public bool JoinMeeting(string userName, string meetingNo, string uid, string cuid, string password = null, 
            string webinarToken = null, bool turnOffAudio = false, bool turnOffVideo = false)
        {
            MakeSureSDKInitialized();
            // Webinar registration info is preset before joining, from the app's stored e-mail and
            // the join name.
            PresetWebinarRegisterInfo(App.UserEmail, userName);
            // The native call takes the video flag before the audio flag, the reverse of this
            // method's parameter order.
            int ret = SafeNativeMethods.JoinMeeting2(userName, meetingNo, turnOffVideo, turnOffAudio, uid, cuid, password, webinarToken);
            if (ret != SafeNativeMethods.SUCCESS)
            {
                logger.Error("加入会议失败：" + ret);
                throw new RalbeVikSDKException(ret.ToString());
            }
            return ret == SafeNativeMethods.SUCCESS;
        }

        private void PresetWebinarRegisterInfo(string email, string userName)
        {
            // An empty or null join name falls back to App.NickName.
            if (string.IsNullOrEmpty(userName))
            {
                userName = App.NickName;
            }
            SafeNativeMethods.PresetWebinarRegisterInfo(email, userName);
        }


        public void SetFixedRecordingPath()
        {
            MakeSureSDKInitialized();
            //Move to App.AppPath/RecordFile, make sure folder existing.
            string recordPath = Path.Combine(BrisaLinInitTask.AppPath, "RecordFiles");
            if (!Directory.Exists(recordPath))
            {
                Directory.CreateDirectory(recordPath);
            }
            if (!SafeNativeMethods.SetRecordingPath(recordPath))
            {
                logger.Error("设置录制视频路径失败");
            }
        }

        public void ShowSettingDlg(IntPtr hParent, int top, int left, bool bShow)
        {
            MakeSureSDKInitialized();
            // Non-zero results are logged and thrown as RalbeVikSDKException carrying the code, as
            // in the call-out methods below.
            int ret = SafeNativeMethods.ShowSettingDlg(hParent, top, left, bShow);
            if (ret != 0)
            {
                logger.Error("显示设置界面失败");
                throw new RalbeVikSDKException(ret.ToString());
            }
        }

        public void SendMeetingParingCode(ulong meetingNum, string paringCode)
        {
            MakeSureSDKInitialized();
            int ret = SafeNativeMethods.SendMeetingParingCode(meetingNum, paringCode);
            if (ret != 0)
            {
                logger.Error("发送配对码失败：" + ret);
                throw new RalbeVikSDKException(ret.ToString());
            }
        }

        public string GetInviteEmailTeamplate()
        {
            MakeSureSDKInitialized();
            // PtrToStringAuto reads a null-terminated string from the native pointer and yields
            // null for a zero pointer.
            return Marshal.PtrToStringAuto(SafeNativeMethods.GetInviteEmailTeamplate());
        }

        public string GetInviteEmailTitle()
        {
            MakeSureSDKInitialized();
            return Marshal.PtrToStringAuto(SafeNativeMethods.GetInviteEmailTitle());
        }

        public void InviteCallOutUser(string countryCode, string phoneNumber, string name)
        {
            MakeSureSDKInitialized();
            // Any pending call-out is cancelled first and its result ignored, so a failed cancel
            // does not block the new invitation.
            SafeNativeMethods.CancelCallOut();
            int ret = SafeNativeMethods.InviteCallOutUser(countryCode, phoneNumber, name);
            if (ret != 0)
            {
                logger.Error("InviteCallOutUser失败：" + ret);
                throw new RalbeVikSDKException(ret.ToString());
            }
        }

        public void CancelCallOut()
        {
            MakeSureSDKInitialized();
            int ret = SafeNativeMethods.CancelCallOut();
            if (ret != 0)
            {
                logger.Error("CancelCallOut失败：" + ret);
                throw new RalbeVikSDKException(ret.ToString());
            }
        }

        public void CallMe(string countryCode, string phoneNumber)
        {
            MakeSureSDKInitialized();
            int ret = SafeNativeMethods.CallMe(countryCode, phoneNumber);
            if (ret != 0)
            {
                logger.Error("CallMe失败：" + ret);
                throw new RalbeVikSDKException(ret.ToString());
            }
        }

        public void Hangup()
        {
            MakeSureSDKInitialized();
            int ret = SafeNativeMethods.Hangup();
            if (ret != 0)
            {
                logger.Error("Hangup失败：" + ret);
                throw new RalbeVikSDKException(ret.ToString());
            }
        }


        /// <summary>
        /// 呼叫(H323/Sip)
        /// </summary>
        /// <param name="name">名字</param>
        /// <param name="ip">ip</param>
        /// <param name="e164num">字符串的号码(如果有) 否则为空</param>
        /// <param name="type">呼叫类型 0=H323, 1=sip</param>
        /// <returns></returns>
        public int CallOutH323(string name, string ip, string e164num, int type)
        {
            MakeSureSDKInitialized();
            int ret = SafeNativeMethods.CallOutH323(name, ip, e164num, type);

            // Unlike the call-out methods above, H323/SIP failures are logged and returned as
            // codes rather than thrown.
            if (ret != 0)
            {
                logger.Error("failed to call out H323, error: " + ret.ToString(CultureInfo.InvariantCulture));
            }

            return ret;
        }

        /// <summary>
        /// 取消呼叫(H323/Sip)
        /// </summary>
        /// <returns></returns>
        public int CancelCallOutH323()
        {
            MakeSureSDKInitialized();
            int ret = SafeNativeMethods.CancelCallOutH323();

            if (ret != 0)
            {
                logger.Error("failed to cancel call out H323, error: " + ret.ToString(CultureInfo.InvariantCulture));
            }
            return ret;
        }

        /// <summary>
        /// 获取H323会议IP地址列表
        /// </summary>
        /// <returns>IP地址列表</returns>
        public List<string> GetH323Address()
        {
            MakeSureSDKInitialized();
            // The addresses arrive as one ';'-separated string; empty pieces are dropped, so
            // "a;;b;" yields ["a", "b"], and a null or empty string yields an empty list.
            string ret = Marshal.PtrToStringAuto(SafeNativeMethods.GetH323Address());
            List<string> addressList = new List<string>();
            if (!string.IsNullOrEmpty(ret))
            {
                foreach (var address in ret.Split(';'))
                {
                    if (!string.IsNullOrEmpty(address))
                    {
                        addressList.Add(address);
                    }
                }
            }

            return addressList;
        }

        /// <summary>
        /// 获取H323密码
        /// </summary>
        /// <returns>密码</returns>
        public string GetH323Password()
        {
            MakeSureSDKInitialized();
            return Marshal.PtrToStringAuto(SafeNativeMethods.GetH323Password());
        }

        /// <summary>
        /// The guard runs first and re-enables the button, so passing false holds only until the
        /// next guarded call.
        /// </summary>
        public void EnableInviteButtonOnMeetingUI(bool enable)
        {
            MakeSureSDKInitialized();
            SafeNativeMethods.EnableInviteButtonOnMeetingUI(enable);
        }

        #region IDisposable 成员

        public void Dispose()
        {
            try
            {
                // Releases the native SDK but leaves the ready flag and language untouched, so
                // later guarded calls do not re-initialize; a failure is logged and swallowed.
                SafeNativeMethods.ReleaseSdk();
            }
            catch
            {
                logger.Error("释放sdk资源失败");
            }
        }

        #endregion

        /// <summary>
        /// release SDK, for logout account.
        /// </summary>
        public void ReleaseSDK() 
        {
            try
            { 
                // The flag and language are cleared before the native release, so they stay
                // cleared even if the release throws.
                VideoSdkInitialized = false;
                _language = string.Empty;
                SafeNativeMethods.ReleaseSdk();
            }
            catch
            {
                logger.Error("释放sdk资源失败");
            }
        }

        /// <summary>
        ///   get meeting status
        /// </summary>
        /// <returns>State value.</returns>
        public int GetMeetingStatus()
        {
            // No initialization guard, so this goes straight to the SDK even when it is not ready.
            return SafeNativeMethods.GetMeetingStatus();
        }
    }

    /// <summary>
    /// Holds the proxy choices Init reads through the static Instance, which stays null until set,
    /// leaving Init on its defaults.
    /// </summary>
    class ProxyModel
    {
        private static ProxyModel _instance;

        /// <summary>
        /// 代理设置方式：0 不使用代理；1 使用浏览器设置；2 使用用户自定义配置
        /// </summary>
        public static class enumProxySettingType
        {
            /// <summary>
            /// Plain int constants rather than enum members, so they compare directly with the int
            /// ProxySettingType.
            /// </summary>
            public const int dontUseProxy = 0;
            public const int useIESetting = 1;
            public const int userSetting = 2;
        }

        /// <summary>
        /// 用户自定义代理的类型
        /// </summary>
        public enum ProxySettingTypes
        {
            ProxySettingTypeHttp = enumProxySettingType.userSetting
        }

        public int ProxySettingType { get; set; }
        public string ProxyAddress { get; set; }
        /// <summary>
        /// Kept as text and parsed in Init; an empty or unparsable value means port 0.
        /// </summary>
        public string ProxyPort { get; set; }
        public string ProxyUserName { get; set; }
        public string ProxyPassword { get; set; }
        public static ProxyModel Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }
    }
}

/*
 * Declares the P/Invoke entry points into bVideoSDK.dll: SDK setup and release, authentication and
 * login, starting, joining and leaving meetings, phone and H.323 call-out, proxy settings,
 * sharing, live streaming and UI options. Every import uses Cdecl, which matches the callback
 * delegates declared in SafeNativeMethods. Results come back either as int, uint, bool or IntPtr
 * return values, or through delegates passed to the Set...Callback and Set...Func imports. If
 * native code stores such a delegate, the caller must keep a managed reference to it for as long
 * as it may be called, because the garbage collector cannot see the native copy.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FenreVio
{
    public static partial class SafeNativeMethods
    {
        //Initialize SDK
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AuthSdk", CharSet = CharSet.Unicode)]
        internal static extern int AuthSdk(string strChannelId, string strKey);

        //--Start Or Join Meeting
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "JoinMeeting", CharSet = CharSet.Unicode)]
        internal static extern int JoinMeeting(string strUserName, string strMeetingNo, string strUId = null, string strCUID = null, string strMeetingPsw = null, string strWebinarToken = null);

        /// <summary>
        /// Each [MarshalAs(UnmanagedType.I1)] bool is passed as a single byte, like a C++ bool; a
        /// bool without it becomes a four-byte Win32 BOOL. Positional calls moved over from
        /// JoinMeeting fail to compile until the two bools are added, since a string cannot bind to
        /// them. Optional defaults are compiled into each call site, so changing one here affects
        /// only recompiled callers.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "JoinMeeting2", CharSet = CharSet.Unicode)]
        internal static extern int JoinMeeting2(string strUserName, string strMeetingNo, [MarshalAs(UnmanagedType.I1)]bool bTurnOffVideo = false, [MarshalAs(UnmanagedType.I1)]bool bTurnOffAudio = false, string strUId = null,
          string strCUID = null, string strMeetingPsw = null, string strWebinarToken = null);

        /// <summary>
        /// Unlike JoinMeeting, this takes the user id, name and token first and the meeting number
        /// fourth; only the last two strings are optional, and when they are omitted they reach
        /// native code as null pointers.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "StartMeeting", CharSet = CharSet.Unicode)]
        internal static extern int StartMeeting(string strUserId, string strUserName, string strUserToken, string strMeetingNo, string strCUID = null, string strZAK = null);

        //--录制功能
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetRecordingPath", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool SetRecordingPath(string szPath);

        //--设置功能
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ShowSettingDlg", CharSet = CharSet.Unicode)]
        internal static extern int ShowSettingDlg(IntPtr hParent, int top, int left, [MarshalAs(UnmanagedType.I1)]bool bShow);

        //--邀请邮件模板和邀请标题
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetInviteEmailTeamplate", CharSet = CharSet.Unicode)]
        internal static extern IntPtr GetInviteEmailTeamplate();

        /// <summary>
        /// Like GetInviteEmailTeamplate above, this returns a raw pointer rather than a string, so
        /// the marshaler neither copies nor frees the native buffer. Callers convert it themselves,
        /// for example with Marshal.PtrToStringUni if it holds UTF-16 text.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetInviteEmailTitle", CharSet = CharSet.Unicode)]
        internal static extern IntPtr GetInviteEmailTitle();

        //--邀请功能(Call Out)
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "InviteCallOutUser", CharSet = CharSet.Unicode)]
        internal static extern int InviteCallOutUser(string countryCode, string phoneNumber, string name);

        /// <summary>
        /// CharSet.Unicode has no effect on imports without string parameters such as this one; it
        /// only matters once a string parameter is added.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CancelCallOut", CharSet = CharSet.Unicode)]
        internal static extern int CancelCallOut();

        /// <summary>
        /// Country code and phone number are separate UTF-16 strings, as in InviteCallOutUser but
        /// without the display name.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CallMe", CharSet = CharSet.Unicode)]
        internal static extern int CallMe(string countryCode, string phoneNumber);


        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Hangup", CharSet = CharSet.Unicode)]
        internal static extern int Hangup();

        //--设置回调函数
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetAuthenticationReturn", CharSet = CharSet.Unicode)]
        internal static extern void SetAuthenticationReturn(CallbackDelegateAuthenticationReturn pFunc);

        /// <summary>
        /// The delegate's bool has no MarshalAs, so native code must supply it as a four-byte BOOL,
        /// unlike the one-byte I1 parameters used elsewhere in this class.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetMeetingStatusEndFunc", CharSet = CharSet.Unicode)]
        internal static extern void SetMeetingStatusEndFunc(CallbackDelegateOnMeetingStatusEnd pFunc);

        /// <summary>
        /// Declared without CharSet, which makes no difference here because neither this import nor
        /// MeetingStatusChangedCallback carries strings.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetOnMeetingStatusChangedFunc")]
        internal static extern void SetOnMeetingStatusChangedFunc(MeetingStatusChangedCallback callback);

        /// <summary>
        /// The callback gets the MP4 path as a raw IntPtr. The handler must convert it during the
        /// call, since nothing here keeps that buffer valid after the handler returns.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetOnRecording2MP4Done", CharSet = CharSet.Unicode)]
        internal static extern void SetOnRecording2MP4Done(CallbackDelegateOnRecording2MP4Done pFunc);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetOnRecording2MP4ProcessingFunc")]
        internal static extern void SetOnRecording2MP4ProcessingFunc(CallbackDelegateRecording2MP4Processing callback);

        /// <summary>
        /// The meeting number is an unsigned 64-bit integer here, while the join and start imports
        /// take it as a string. Parsing the string "0123" gives 123, so leading zeros do not
        /// survive the conversion.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SendMeetingParingCode", CharSet = CharSet.Unicode)]
        internal static extern int SendMeetingParingCode(UInt64 meetingNum, string paringCode);

        /// <summary>
        /// hInstance is passed as a raw handle; the icon ids and language are plain 32-bit ints, so
        /// any enum used for the language has to be cast to int.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "InitializeSDK", CharSet = CharSet.Unicode)]
        internal static extern int InitializeSDK(IntPtr hInstance, int uiWindowIconBigID, int uiWindowIconSmallID, string strBrandName, string strSupportUrl, int emLanguageID);

        /// <summary>
        /// None of the three strings has a default value, so every argument must be given
        /// explicitly, though a null string is still marshaled as a null pointer.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CallOutH323", CharSet = CharSet.Unicode)]
        internal static extern int CallOutH323(string name, string ip, string e164num, int type);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CancelCallOutH323", CharSet = CharSet.Unicode)]
        internal static extern int CancelCallOutH323();

        /// <summary>
        /// Returns a raw pointer for the same reason as GetInviteEmailTitle; GetH323Password below
        /// works the same way.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetH323Address", CharSet = CharSet.Unicode)]
        internal static extern IntPtr GetH323Address();

        /// <summary>
        /// Returns nothing, so a failure during release cannot be seen from managed code.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReleaseSdk", CharSet = CharSet.Unicode)]
        internal static extern void ReleaseSdk();

        /// <summary>
        /// The callback hands back user and password through out IntPtr, so a managed string cannot
        /// be returned directly. The handler has to place the text in native memory it allocates
        /// itself, for example with Marshal.StringToHGlobalUni, and keep that memory until native
        /// code has read it. Its bool result is a one-byte I1 value.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetProxyUserFunc", CharSet = CharSet.Unicode)]
        internal static extern void SetProxyUserFunc(CallbackDelegateOnSetProxyUserPwd pFunc);

        /// <summary>
        /// The callback takes no arguments and returns only a one-byte I1 bool, so it carries no
        /// credentials itself.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetProxyNeedAuthInfoCallback", CharSet = CharSet.Unicode)]
        internal static extern void SetProxyNeedAuthInfoCallback(ProxyNeedAuthInfoCallback callback);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EnableInviteButtonOnMeetingUI", CharSet = CharSet.Unicode)]
        internal static extern void EnableInviteButtonOnMeetingUI([MarshalAs(UnmanagedType.I1)] bool bEnable);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetOnInviteBtnClickedFunc", CharSet = CharSet.Unicode)]
        internal static extern void SetOnInviteBtnClickedFunc(OnInviteButtonClicked pFunc);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetParingH323ResultFunc", CharSet = CharSet.Unicode)]
        internal static extern void SetParingH323ResultFunc(OnParingH323Result pFunc);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetCalloutStatusNotifyFunc", CharSet = CharSet.Unicode)]
        internal static extern void SetCalloutStatusNotifyFunc(OnCalloutStatusNotify pFunc);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetH323Password", CharSet = CharSet.Unicode)]
        internal static extern IntPtr GetH323Password();

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetInviteCallOutUserStatus", CharSet = CharSet.Unicode)]
        internal static extern void SetInviteCallOutUserStatus(OnInviteCalloutUserStatus pFunc);

        /// <summary>
        /// Returns a uint rather than the int most imports here return.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "MessageBoxWnd", CharSet = CharSet.Unicode)]
        internal static extern uint MessageBoxWnd(string strTitle, string strText);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetMeetingStatus", CharSet = CharSet.Unicode)]
        internal static extern int GetMeetingStatus();

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetVisibilityOfViewWebcastInfoButtons", CharSet = CharSet.Unicode)]
        internal static extern void SetVisibilityOfViewWebcastInfoButtons([MarshalAs(UnmanagedType.I1)] bool bDisplay);

        /// <summary>
        /// From here on, every import sets ExactSpelling = true, so the runtime binds only the
        /// exact EntryPoint name and never tries an A- or W-suffixed variant. Several omit CharSet,
        /// which makes no difference only while they carry no strings.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetAutoJoinVOIP", ExactSpelling = true)]
        internal static extern void SetAutoJoinVOIP([MarshalAs(UnmanagedType.I1)] bool bAutoJoin);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetParticipantCount", ExactSpelling = true)]
        internal static extern int GetParticipantCount();

        /// <summary>
        /// Visibility is a 32-bit int here, as in SetIncreaseDurationAndCapacityButtonVisibility,
        /// and not a marshaled bool.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetCallStatusListButtonVisibility", ExactSpelling = true)]
        internal static extern void SetCallStatusListButtonVisibility(int bShow);

        /// <summary>
        /// This shares the parameterless VideoSDKButtonClickCallback type with
        /// SetIncreaseDurationAndCapacityButtonClickCallback. If one delegate instance is passed to
        /// both, its handler cannot tell which one invoked it.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetShowCallStatusListCallback", ExactSpelling = true)]
        internal static extern void SetShowCallStatusListCallback(VideoSDKButtonClickCallback callback);

        /// <summary>
        /// Takes a uint user id, the same type GetMyID returns, so that value can be passed
        /// straight in; the result is a one-byte I1 bool.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "IsHost", ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsHost(uint userID);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetMyID", ExactSpelling = true)]
        internal static extern uint GetMyID();

        /// <summary>
        /// The callback's uint newHostID can be compared directly with GetMyID's result.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetMeetingHostChangedCallback", ExactSpelling = true)]
        internal static extern void SetMeetingHostChangedCallback(MeetingHostChangedCallback callback);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetIncreaseDurationAndCapacityButtonVisibility", ExactSpelling = true)]
        internal static extern void SetIncreaseDurationAndCapacityButtonVisibility(int bShow);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetIncreaseDurationAndCapacityButtonClickCallback", ExactSpelling = true)]
        internal static extern void SetIncreaseDurationAndCapacityButtonClickCallback(VideoSDKButtonClickCallback callback);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "IsSupportPhoneFeature", ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsSupportPhoneFeature();

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetLoginCallback", ExactSpelling = true)]
        internal static extern void SetLoginCallback(LoginCallback callback);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetLogoutCallback", ExactSpelling = true)]
        internal static extern void SetLogoutCallback(LogoutCallback callback);

        /// <summary>
        /// Account name and password are passed as UTF-16 strings. The int result is returned
        /// directly, separately from the int loginStatus delivered to the LoginCallback registered
        /// through SetLoginCallback.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LogIn", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern int LogIn(string accountName, string accountPswd);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LogOut", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern int LogOut();

        /// <summary>
        /// Only the meeting number is required; cuid and name default to null and reach native code
        /// as null pointers.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LoggedInUserStartMeeting2", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern int LoggedInUserStartMeeting2(string meetingNumber, string cuid = null, string name = null);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "PresetWebinarRegisterInfo", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern void PresetWebinarRegisterInfo(string email, string name);

        /// <summary>
        /// The StringBuilder is marshaled as a UTF-16 buffer sized by its capacity and copied back
        /// after the call, while lpCharCount passes a count in and receives one back. The capacity
        /// must therefore be at least the count passed in.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetSupportedCalloutCountry", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern uint GetSupportedCalloutCountry([Out] StringBuilder lpCountryList, ref int lpCharCount);

        /// <summary>
        /// Takes its flag as a 32-bit int rather than a bool, like DisableViewerAnnotate below.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "DisableMeetingTimeErrorPrompt", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern void DisableMeetingTimeErrorPrompt(int bDisable);

        /// <summary>
        /// This bool has no MarshalAs, so it is passed as a four-byte BOOL, unlike the I1 bools in
        /// neighbouring imports.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "WantHandleLiveStreamClickedEvent", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern void WantHandleLiveStreamClickedEvent(bool bWantHandle);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetLiveStreamBtnClickedCallback", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern void SetLiveStreamBtnClickedCallback(LiveStreamBtnClickedCallback callback);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "StartPushLiveStream", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern int StartPushLiveStream(string strStreamingURL, string strStreamingKey, string strBroadcastURL);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "DisableViewerAnnotate", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern void DisableViewerAnnotate(int isDisable);

        /// <summary>
        /// isAutoDetectProxy is a one-byte I1 bool, followed by the host as a UTF-16 string and the
        /// port as a 32-bit int.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetProxy", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern void SetProxy([MarshalAs(UnmanagedType.I1)]bool isAutoDetectProxy, string strProxyHost, int nProxyPort);
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetProxyAuthentication", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern void SetProxyAuthentication(string strUser, string strPswd);

        /// <summary>
        /// Because ExactSpelling is set, the EntryPoint string must equal the DLL export exactly.
        /// Renaming the managed method or delegate leaves binding unaffected, but editing that
        /// string breaks it.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetAuthIndentityExpiredCallback", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern void SetAuthIndentityExpiredCallback(IndentityExpiredCallback callback);

        /// <summary>
        /// The answer comes back through ref bool, which without MarshalAs is a pointer to a
        /// four-byte BOOL; the int return is a separate result. IsShareDisabled below works the
        /// same way.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CheckCanShare", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern int CheckCanShare(ref bool wetherCanShare);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "IsShareDisabled", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern int IsShareDisabled(ref bool isShareDisabled);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ShowShareContentSelectWindow", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern int ShowShareContentSelectWindow();

        /// <summary>
        /// The result is a one-byte I1 bool, and LeaveCommand is passed by value.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LeaveMeeting", ExactSpelling = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool LeaveMeeting(LeaveCommand cmd);

        /// <summary>
        /// The callback's status is a plain int. ShareStatus declares seven members numbered 0 to 6
        /// in declaration order, so casting to it holds only if native code uses that numbering.
        /// userId is a uint, like GetMyID's result.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetShareStatusCallback", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern void SetShareStatusCallback(ShareStatusCallback callback);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetLogFolderName", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern int SetLogFolderName(string logFolderName);

        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetWebPortalDomain", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern int SetWebPortalDomain(string apiDomain);

        /// <summary>
        /// bShow is a one-byte I1 bool, unlike the int visibility flags of the call-status and
        /// duration buttons above.
        /// </summary>
        [DllImport("bVideoSDK.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetInfoButtonVisibility", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern void SetInfoButtonVisibility([MarshalAs(UnmanagedType.I1)] bool bShow);
    }
}

/*
 * Hosts the single-instance WPF meeting client. Main lets only the first launch run. OnStartup
 * then loads the language, the tray icon, the proxy, the IM library and the native video SDK.
 * Protocol URLs, from the first launch or forwarded from later launches, are parsed into
 * ProtocolData and turned into start, join or login actions. Much of the state is static and
 * shared: ProtocolData, SDKAuthResult, VideoSdkLoginStatus, InMeetingProcess, the registered
 * buttons and the callback chains. SDK callbacks are forwarded to the dispatcher, and a meeting
 * runs PrepareMeeting, a start or join call, status callbacks, then ReleaseMeeting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Shell;
using NimUtility;
using NIM;
using System.Windows.Media.Imaging;
using SydaTia.Models.Response;
using SydaTia.Service;
using FenreVio;
using System.Windows.Forms;
using System.Diagnostics;
using System.Windows.Controls;
using Application = System.Windows.Application;
using SydaTia.ServiceLogic;
using SydaTia.Properties;
using SydaTia.Models.Request;
using System.Web;
using System.Windows.Media;
using System.Runtime;
using SydaTia.ViewModels;
using System.Windows.Interop;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SydaTia
{
    /// <summary>
    /// 应用UI
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// Name handed to SingleInstance&lt;App&gt;.InitializeAsFirstInstance in Main. Launches
        /// that pass the same value compete for one running instance; a copy built with a different
        /// value is not treated as the same application.
        /// </summary>
        private const string Unique = "SolveTra-4A3B2D4EBDBFAF99B8AA6A3A6BE80F5F";

        /// <summary>
        /// Folder name handed to both the HTTP client wrapper and the video SDK in OnStartup, each
        /// before that library is initialized, so both write their logs under one folder name.
        /// </summary>
        private const string kLogFolderName = "DigitalMeetingLogs";

        /// <summary>
        /// Time of the last forwarded launch that was accepted. DateTime.MinValue means none has
        /// been accepted yet, which lets the very first one bypass the 800 ms throttle.
        /// </summary>
        private DateTime lastSignalTime = DateTime.MinValue;

        #region Protect single instance
        /// <summary>
        /// STAThread puts the entry thread in a single-threaded apartment, which WPF windows and
        /// the WinForms tray icon require. The single-instance check runs before any App object or
        /// window is created.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            logger.Debug("Enter into Main");
            // IsRestarting is saved by SwitchLanguage just before Application.Restart. Waiting 800
            // ms gives the exiting process time to give up the single-instance claim; otherwise
            // the restarted copy could find it still held and quit at once.
            if (Settings.Default.IsRestarting)
            {
                Thread.Sleep(800);
            }
            logger.Debug("Enter into Main -- 2");
            // Only the first process builds and runs App. A later launch skips this block, so Main
            // returns and that process ends.
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                logger.Debug("Enter into Main -- 2.1");
                // InitializeComponent runs before Run so the App.xaml resources are in place when
                // OnStartup replaces the language dictionary and reads resource texts.
                App application = new App();
                application.InitializeComponent();
                application.Run();
                logger.Debug("Enter into Main -- 2.2");
                // Run blocks until shutdown. Cleanup afterwards releases the single-instance
                // registration, so a following launch can become the first instance.
                SingleInstance<App>.Cleanup();
                logger.Debug("Enter into Main -- 2.3");
            }
            logger.Debug("Enter into Main -- 3");
        }

        /// <summary>
        /// Runs in the first instance with the command line of a later launch, through the
        /// ISingleInstanceApp contract. It returns false when the request is throttled or no main
        /// window exists. It returns true otherwise, including for empty arguments or when handling
        /// throws. A --url argument is parsed into ProtocolData and routed either to the OpenAPI
        /// login path or to the ordinary start/join path, which waits for SDK authentication.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            logger.Debug("Enter Into SignalExternalCommandLineArgs");

            // Example: signals at 0 ms and 500 ms mean the second is dropped and lastSignalTime
            // stays at 0, so a third at 900 ms is accepted. Only accepted signals move
            // lastSignalTime forward.
            if (lastSignalTime != DateTime.MinValue)
            {
                if (DateTime.Now.Subtract(lastSignalTime).TotalMilliseconds < 800)
                {
                    logger.Debug("SignalExternalCommandLineArgs -- return as invoke too frequently.");
                    return false;
                }
            }
            lastSignalTime = DateTime.Now;
            // With no main window the request is refused with false, and nothing is parsed.
            if (MainWindow == null)
            {
                logger.Debug("SignalExternalCommandLineArgs -- return as MainWindow is null.");
                return false;
            }
            // A start or join already in progress wins. The new request is not parsed, the window
            // is brought forward, and a notice stays for 10 seconds. True is returned because the
            // signal itself was handled.
            if (InMeetingProcess)
            {
                // 进入会议的过程中，不处理新的启动请求
                ShowMainWindow();

                string message = Application.Current.TryFindResource("AlreadyInMeeting").ToString();
                ShowSDKStyleMessageBox(message, 10);

                return true;
            }
            logger.Debug("Enter Into SignalExternalCommandLineArgs -- process...");
            if (args.Count > 0)
            {
                string urlArg = string.Empty;
                // Only an argument beginning with "--url" counts, in any case, and when several do
                // the last one wins. For ["--x", "--url=a", "--URL=b"], urlArg is "--URL=b". The
                // prefix stays attached; ParseParameters copes with it because it searches for
                // path markers and the first '?' anywhere in the text.
                foreach (string arg in args)
                {
                    if (arg.StartsWith("--url", StringComparison.OrdinalIgnoreCase))
                    {
                        urlArg = arg;
                    }
                }


                if (!string.IsNullOrEmpty(urlArg))
                {
                    // Replaces ProtocolData entirely. Any earlier request still waiting for
                    // authentication or login will act on these new parameters when its handler
                    // fires.
                    ParseParameters(urlArg);

                    // 记录进入会议操作
                    OperationLog.LogAsync("PROTOCAL_MEETING_JOIN_START", urlArg);
                    try
                    {
                        logger.Debug("SignalExternalCommandLineArgs -- start/join meeting.");

                        // OpenAPI mode needs all five values non-empty. If any one is absent, the
                        // request falls through to the ordinary start/join path below.
                        IsOpenAPIUserMeeting = false;
                        if (!string.IsNullOrEmpty(ProtocolData.OpenAPISiteSign) &&
                            !string.IsNullOrEmpty(ProtocolData.OpenAPIUserId) &&
                            !string.IsNullOrEmpty(ProtocolData.OpenAPILoginName) &&
                            !string.IsNullOrEmpty(ProtocolData.TimeStamp) &&
                            !string.IsNullOrEmpty(ProtocolData.RalbeVikAccessToken))
                        {
                            IsOpenAPIUserMeeting = true;
                        }

                        if (IsOpenAPIUserMeeting)
                        {
                            Window window = Application.Current.MainWindow;

                            // In the logged-in MainWindow state the window is hidden first. An SDK
                            // session that is already logged in must be logged out before the
                            // OpenAPI account can log in. In that case the work is deferred to the
                            // logout event through VideoSdkLogoutDelegate; otherwise it starts at
                            // once.
                            if (window is MainWindow)
                            {
                                (window as MainWindow).Hide();

                                if (VideoSdkLoginStatus == SafeNativeMethods.SDK_LN_Logined)
                                {
                                    VideoSdkLogoutDelegate = VideoSdkLogoutHanlderForJoinMeeting;
                                    SafeNativeMethods.LogOut();
                                }
                                else
                                {
                                    HandleOpenAPIUserRequestWhenAppIsRunning();
                                }
                            }
                            else
                            {
                                HandleOpenAPIUserRequestWhenAppIsRunning();
                            }
                        }
                        else
                        {
                            // A join link with no uname, trueName or name value uses
                            // Settings.Default.JoinMeetingName. Start links keep an empty name,
                            // which StartMeetingByURLScheme replaces with NickName.
                            if (ProtocolData.ProtocolType == ProtocolType.Join)
                            {
                                if (string.IsNullOrEmpty(ProtocolData.UName))
                                {
                                    ProtocolData.UName = Settings.Default.JoinMeetingName;
                                }
                            }

                            // Runs HandleAppProtocol at once when the SDK is authenticated;
                            // otherwise it queues it behind the next authentication result.
                            HandleAppProtocolWhenAuthSuccess();
                        }
                    }
                    catch (Exception ex)
                    {
                        // ReleaseMeeting clears InMeetingProcess and re-enables the entry buttons,
                        // even though the request failed partway through.
                        ReleaseMeeting();
                        logger.Error(ex, "Error in SignalExternalCommandLineArgs");
                    }
                }
                else
                {
                    // A later launch without a --url argument only brings the existing window to
                    // the front.
                    ShowMainWindow();
                }
            }
            return true;
        }

        /// <summary>
        /// Fetches video SDK login credentials for the OpenAPI user named in ProtocolData, then
        /// logs the SDK in as soon as authentication allows. The actual start or join happens
        /// later, in LoginResultHandlerForJoinMeeting, once the login result arrives. It is reached
        /// directly from SignalExternalCommandLineArgs or, after a forced logout, from
        /// VideoSdkLogoutHanlderForJoinMeeting.
        /// </summary>
        private static void HandleOpenAPIUserRequestWhenAppIsRunning()
        {
            try
            {
                // GetSdkLoginInfo receives true only for start links; join and every other type
                // pass false.
                bool isStartMeeting = ProtocolData.ProtocolType == ProtocolType.Start;


                // Cleared before the call so that, if the request throws, the null check below
                // finds no stale credentials from an earlier request.
                VideoSdkLoginInfo = null;
                VideoSdkLoginInfo = RalbeVikWebAPI.GetSdkLoginInfo(
                    ProtocolData.OpenAPISiteSign,
                    ProtocolData.OpenAPIUserId,
                    ProtocolData.OpenAPILoginName,
                    ProtocolData.TimeStamp,
                    ProtocolData.RalbeVikAccessToken,
                    isStartMeeting);

                if (VideoSdkLoginInfo == null)
                {
                    logger.Error("failed to get video sdk login info.");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            // Null here covers both a null reply and an exception caught above. The user gets a
            // 10-second notice and nothing else happens.
            if (VideoSdkLoginInfo == null)
            {
                string message = Application.Current.TryFindResource("OpenAPI_GetLoginInfoError").ToString();
                ShowSDKStyleMessageBox(message, 10);
                return;
            }

            // Branches on the last recorded authentication result. Not yet authenticated queues
            // VideoSdkAuthResultHandlerForLogin for the coming result. Success logs in at once. A
            // recoverable error queues the handler and asks the SDK to authenticate again. Any
            // other error only shows a message, so no login is attempted.
            if (SDKAuthResult == SafeNativeMethods.SDKAUTHRESULT_UNAUTHENTICATED)
            {
                VideoSdkAuthResultHandler += VideoSdkAuthResultHandlerForLogin;
            }
            else if (SDKAuthResult == SafeNativeMethods.SDKAUTHRESULT_SUCCESS)
            {
                // Assigned rather than added, so LoginResultHandlerForJoinMeeting becomes the
                // single consumer of the next login result delivered by
                // VideoSdkLoginResultDistributor.
                VideoSdkLoginResultDelegate = LoginResultHandlerForJoinMeeting;

                logger.Debug("login");
                SafeNativeMethods.LogIn(VideoSdkLoginInfo.LoginName, VideoSdkLoginInfo.LoginPswd);
            }
            else if (IsRecoverableAuthError(SDKAuthResult))
            {
                VideoSdkAuthResultHandler += VideoSdkAuthResultHandlerForLogin;

                // The returned code only says whether the request was issued. The authentication
                // result itself arrives later through AuthCallback and reaches the handler queued
                // just above.
                int ret = SafeNativeMethods.AuthSdk("YOUR_SDK_APP_ID", "YOUR_SDK_APP_KEY");
                if (ret != (int)AuthSdkErrorCode.AUTHSDKERROR_SUCC)
                {
                    string msg = string.Format(CultureInfo.InvariantCulture, "failed to invoke AuthSdk, ret = {0}, {1}", ret, SDKAuthResult);
                    logger.Error(msg);
                    ShowAuthErrorMessage(SDKAuthResult, 10);

                    // AuthSdk did not start, so no result will come. The handler is unhooked so it
                    // cannot fire on some later, unrelated authentication.
                    VideoSdkAuthResultHandler -= VideoSdkAuthResultHandlerForLogin;
                }
            }
            else
            {
                logger.Error("failed to auth as uncommon error: " + SDKAuthResult.ToString(CultureInfo.InvariantCulture));
                ShowAuthErrorMessage(SDKAuthResult, 10);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke makes this callable from any thread and blocks the caller until the
        /// window work is done. Setting Topmost to true and then false pulls the window above
        /// others without leaving it pinned on top. Nothing happens when there is no main window.
        /// </summary>
        private static void ShowMainWindow()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                    Application.Current.MainWindow.ShowInTaskbar = true;
                    Application.Current.MainWindow.Topmost = true;
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.Activate();
                    Application.Current.MainWindow.Topmost = false;
                }
            }));
        }

        /// <summary>
        /// Processes dispatcher work queued ahead of a Background-priority callback, then returns.
        /// A nested frame is pushed, and the queued callback ends it once higher-priority items
        /// such as input and rendering have run. If the frame ends some other way, the
        /// still-pending callback is aborted so it cannot end a later frame.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperation op = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                                      exitFrameCallback, frame);
            Dispatcher.PushFrame(frame);
            if (op.Status != DispatcherOperationStatus.Completed)
            {
                op.Abort();
            }
        }
        /// <summary>
        /// Setting Continue to false makes the Dispatcher.PushFrame call in DoEvents return.
        /// </summary>
        private static object ExitFrame(object state)
        {
            (state as DispatcherFrame).Continue = false;
            return null;
        }

        /// <summary>
        /// Shuts down the HTTP client library and hides and disposes the tray icon before the base
        /// class finishes exiting, so the icon does not stay in the notification area after the
        /// process ends.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            RalbeVikHttpClientWrapper.UnsafeNativeMethods.DeinitializeHttpClient();
            RemoveTrayIcon();
            base.OnExit(e);
        }

        #endregion

        #region Tray icon
        /// <summary>
        /// Static so that RemoveTrayIcon, called from SwitchLanguage, OnStartup, OnExit and
        /// Application_Exit, always reaches the same icon. Null means no icon exists.
        /// </summary>
        public static NotifyIcon trayIcon;

        /// <summary>
        /// Builds the notification-area icon and its menu: a language submenu, log collection and
        /// exit. It returns early when an icon already exists, which is why OnStartup removes the
        /// old one first. Texts come from the currently merged language dictionary, so the language
        /// must be loaded before this runs. Each key used here must be present, because the lookup
        /// result is dereferenced.
        /// </summary>
        private void AddTrayIcon()
        {
            if (trayIcon != null)
            {
                return;
            }

            trayIcon = new NotifyIcon()
            {
                Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath),
                Text = TryFindResource("ApplicationName").ToString()
            };
            trayIcon.Visible = true;
            trayIcon.Click += TrayIcon_Click;

            System.Windows.Forms.ContextMenu contextMenu = new System.Windows.Forms.ContextMenu();

            System.Windows.Forms.MenuItem exitItem = new System.Windows.Forms.MenuItem();
            exitItem.Text = TryFindResource("toolbarMenuExit").ToString();
            exitItem.Click += CloseItem_Click;

            System.Windows.Forms.MenuItem switchLangItem = new System.Windows.Forms.MenuItem();
            switchLangItem.Text = TryFindResource("toolbarMenuSwitchLang").ToString();

            System.Windows.Forms.MenuItem englishItem = new System.Windows.Forms.MenuItem();
            // The language names are fixed strings, not resources, so each one appears in its own
            // language whatever the current UI language is.
            englishItem.Text = "English";
            englishItem.Click += SwitchEnglishItem_Click;

            System.Windows.Forms.MenuItem chineseItem = new System.Windows.Forms.MenuItem();
            chineseItem.Text = "中文(简体)";
            chineseItem.Click += SwitchChsItem_Click;

            switchLangItem.MenuItems.Add(englishItem);
            switchLangItem.MenuItems.Add(chineseItem);

            System.Windows.Forms.MenuItem collectLogItem = new System.Windows.Forms.MenuItem();
            collectLogItem.Text = TryFindResource("TaskbarMenu_CollectLog").ToString();
            collectLogItem.Click += CollectLogItem_Click;

            // Menu order is the language submenu, then log collection, then exit.
            contextMenu.MenuItems.Add(switchLangItem);
            contextMenu.MenuItems.Add(collectLogItem);
            contextMenu.MenuItems.Add(exitItem);

            trayIcon.ContextMenu = contextMenu;
        }

        /// <summary>
        /// Starts LogCollector.exe from the folder of the running executable, passing the stored
        /// culture as its only argument. The folder is cut at the last backslash, so
        /// C:\App\SydaTia.exe gives C:\App\LogCollector.exe. If the collector is not in that
        /// folder, the click does nothing.
        /// </summary>
        private void CollectLogItem_Click(object sender, EventArgs e)
        {
            string exePath = Process.GetCurrentProcess().MainModule.FileName;
            string collectorPath = Path.Combine(exePath.Substring(0, exePath.LastIndexOf('\\')), "LogCollector.exe");
            if (!File.Exists(collectorPath))
            {
                return;
            }

            Process.Start(collectorPath, Settings.Default.Culture);
        }

        /// <summary>
        /// Restores and activates every visible window and puts it on the taskbar. The upgrade and
        /// phone-binding popups are the exception and are kept off the taskbar. The query is lazy,
        /// so Count() below evaluates it again after the loop. If nothing was visible, the main
        /// window is shown instead.
        /// </summary>
        private void TrayIcon_Click(object sender, EventArgs e)
        {
            IEnumerable<Window> visibleWindows = Application.Current.Windows.OfType<Window>().Where(x => x.Visibility == Visibility.Visible);

            foreach (Window window in visibleWindows)
            {
                window.WindowState = WindowState.Normal;
                window.Activate();
                window.ShowInTaskbar = true;

                if (window is UpgradePopupWindow)
                {
                    window.ShowInTaskbar = false;
                }
                else if (window is BindMobilePhoneNumberWindow)
                {
                    window.ShowInTaskbar = false;
                }
            }

            if (visibleWindows.Count() <= 0 && Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Show();
                Application.Current.MainWindow.Activate();
                Application.Current.MainWindow.ShowInTaskbar = true;
            }
        }

        /// <summary>
        /// 1 selects zh-cn and 2 selects en-us. Any other value keeps the current culture but still
        /// restarts. The SDK is released and the icon removed before Application.Restart starts a
        /// new process with the same command-line arguments; BrisaLinInitTask.ExitApplication is
        /// called afterwards.
        /// </summary>
        private void SwitchLanguage(int language)
        {
            switch (language)
            {
                case 1:
                    Settings.Default.Culture = "zh-cn";
                    break;
                case 2:
                    Settings.Default.Culture = "en-us";
                    break;
            }
            // The culture is written to disk before the SDK is released, so the choice is stored
            // even if a later step throws.
            Settings.Default.Save();

            Meeting.SharedInstance.ReleaseSDK();
            RemoveTrayIcon();

            // Saved separately so the new process can read it. Main then waits 800 ms, and
            // OnStartup ignores the replayed argument instead of repeating the original request.
            // OnStartup clears the flag afterwards.
            Settings.Default.IsRestarting = true;
            Settings.Default.Save();

            System.Windows.Forms.Application.Restart();
            BrisaLinInitTask.ExitApplication();
        }

        /// <summary>
        /// Restarts only when the culture actually changes. The comparison ignores case, so a
        /// stored "ZH-CN" also counts as Chinese.
        /// </summary>
        private void SwitchChsItem_Click(object sender, EventArgs e)
        {
            if (!Settings.Default.Culture.Equals("zh-cn", StringComparison.OrdinalIgnoreCase))
            {
                SwitchLanguage(1);
            }
        }

        /// <summary>
        /// Same test as the Chinese item: choosing the language already in use does nothing.
        /// </summary>
        private void SwitchEnglishItem_Click(object sender, EventArgs e)
        {
            if (!Settings.Default.Culture.Equals("en-us", StringComparison.OrdinalIgnoreCase))
            {
                SwitchLanguage(2);
            }
        }

        /// <summary>
        /// Exit from the tray is refused while a start or join is in progress; the notice appears
        /// and the method returns whatever the user answers. Otherwise the main window is minimized
        /// and taken off the taskbar, then BrisaLinInitTask.ExitApplication is called.
        /// </summary>
        private void CloseItem_Click(object sender, EventArgs e)
        {
            if (InMeetingProcess)
            {
                AppMessageBox.Show(TryFindResource("common_ExitButInMeeting").ToString(), MessageBoxButton.OKCancel);
                return;
            }

            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.WindowState = WindowState.Minimized;
                Application.Current.MainWindow.ShowInTaskbar = false;
            }

            BrisaLinInitTask.ExitApplication();
        }

        /// <summary>
        /// Visible is cleared before Dispose so the icon leaves the notification area at once.
        /// Resetting the field lets AddTrayIcon build a new icon later.
        /// </summary>
        private void RemoveTrayIcon()
        {
            if (trayIcon != null)
            {
                trayIcon.Visible = false;
                trayIcon.Dispose();
                trayIcon = null;
            }
        }
        #endregion

        /// <summary>
        /// Shows the message in whichever of the two main window types is current, then brings it
        /// forward. With any other kind of main window no message appears, but the window is still
        /// shown.
        /// </summary>
        private void ShowMessage(string message)
        {
            if (Application.Current.MainWindow is LoginWindow)
            {
                LoginWindow lw = Application.Current.MainWindow as LoginWindow;
                if (lw != null)
                {
                    lw.ShowMessageBox(message, "");
                }
            }
            else if (Application.Current.MainWindow is MainWindow)
            {
                MainWindow mw = Application.Current.MainWindow as MainWindow;
                if (mw != null)
                {
                    mw.ShowMessageBox(message, "");
                }
            }

            ShowMainWindow();
        }

        /// <summary>
        /// Parameters of the pending protocol request; null means none is pending. ParseParameters
        /// replaces it. HandleAppProtocol clears it in its finally block, and
        /// LoginResultHandlerForJoinMeeting clears it after an OpenAPI start or join, so each
        /// request is acted on once.
        /// </summary>
        static internal ProtocolModel ProtocolData { get; set; }

        /// <summary>
        /// Turns a protocol URL into a new ProtocolModel. The type comes from the first path marker
        /// found in the decoded text, checked in the order start, join, appsso, launch; no match
        /// leaves it 0. The query after the first '?' is split on '&amp;' while still encoded, and
        /// each key and value is decoded afterwards. Keys match in any case and some have aliases.
        /// Unknown keys are skipped, and a repeated key overwrites the earlier value. Null or empty
        /// input sets ProtocolData to null.
        /// </summary>
        private static void ParseParameters(string arg)
        {
            if (!string.IsNullOrEmpty(arg))
            {
                string rawArg = arg;
                arg = HttpUtility.UrlDecode(arg);
                int type = 0;
                // IndexOf must be greater than 0, so a marker at position 0 does not count. With
                // the "--url" prefix or a scheme in front, the marker never sits there.
                if (arg.IndexOf("/start?", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    type = ProtocolType.Start;
                }
                else if (arg.IndexOf("/join?", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    type = ProtocolType.Join;
                }
                else if (arg.IndexOf("/appsso?", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    type = ProtocolType.AutoLoginThenPassMeeting;
                }
                else if (arg.IndexOf("/launch", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    // 另开入会页面
                    type = ProtocolType.LaunchJoinWindow;
                }

                // 参数值在拆分后再解码，值中编码的 & 与 = 不被当作分隔符
                int index = rawArg.IndexOf('?');
                // Without a '?', IndexOf returns -1 and Substring(0) takes the whole argument,
                // which is then split as if it were the query.
                string[] parameters = rawArg.Substring(index + 1).Split('&');

                ProtocolData = new ProtocolModel();
                foreach (string parameter in parameters)
                {
                    // Only the first '=' splits, and both halves are decoded after splitting.
                    // "pwd=a%3Db%26c" yields key "pwd" with value "a=b&c", and "token=ab==" keeps
                    // the value "ab==". A piece with no '=' gives one part and is ignored.
                    string[] parts = parameter.Split(new[] { '=' }, 2).Select(HttpUtility.UrlDecode).ToArray();
                    if (parts.Length == 2)
                    {
                        // Both confno and conf_no are accepted; uid/userId and uname/trueName/name
                        // are alias groups in the same way. site_sign, user_id, login_name and
                        // bak, together with timeStamp, form the OpenAPI set that callers require
                        // in full.
                        if (parts[0].Equals("confno", StringComparison.OrdinalIgnoreCase) || parts[0].Equals("conf_no", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocolData.ConfNo = parts[1];
                        }
                        else if (parts[0].Equals("sid", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocolData.SID = parts[1];
                        }
                        else if (parts[0].Equals("uid", StringComparison.OrdinalIgnoreCase) || parts[0].Equals("userId", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocolData.UID = parts[1];
                        }
                        else if (parts[0].Equals("cuid", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocolData.CUID = parts[1];
                        }
                        else if (parts[0].Equals("uname", StringComparison.OrdinalIgnoreCase) || parts[0].Equals("trueName", StringComparison.OrdinalIgnoreCase) || parts[0].Equals("name", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocolData.UName = parts[1];
                        }
                        else if (parts[0].Equals("token", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocolData.Token = parts[1];
                        }
                        else if (parts[0].Equals("pwd", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocolData.Password = parts[1];
                        }
                        else if (parts[0].Equals("siteSign", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocolData.SiteSign = parts[1];
                        }
                        else if (parts[0].Equals("timeStamp", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocolData.TimeStamp = parts[1];
                        }
                        else if (parts[0].Equals("tk", StringComparison.OrdinalIgnoreCase))
                        {
                            // 网络研讨会入会凭证
                            ProtocolData.WebinarToken = parts[1];
                        }
                        else if (parts[0].Equals("zak", StringComparison.OrdinalIgnoreCase))
                        {
                            // Passed on to StartMeeting as its optional zak argument by
                            // HandleAppProtocol.
                            ProtocolData.ZAK = parts[1];
                        }
                        else if (parts[0].Equals("site_sign", StringComparison.OrdinalIgnoreCase))
                        {
                            // OpenAPI 加密签名
                            ProtocolData.OpenAPISiteSign = parts[1];
                        }
                        else if (parts[0].Equals("user_id", StringComparison.OrdinalIgnoreCase))
                        {
                            // OpenAPI 用户ID
                            ProtocolData.OpenAPIUserId = parts[1];
                        }
                        else if (parts[0].Equals("login_name", StringComparison.OrdinalIgnoreCase))
                        {
                            // OpenAPI 用户名
                            ProtocolData.OpenAPILoginName = parts[1];
                        }
                        else if (parts[0].Equals("bak", StringComparison.OrdinalIgnoreCase))
                        {
                            // OpenAPI Access Token
                            ProtocolData.RalbeVikAccessToken = parts[1];
                        }
                    }
                }
                // Set after the loop, so the type holds even when no key/value pairs were
                // recognized.
                ProtocolData.ProtocolType = type;
            }
            else
            {
                // Clearing here means later readers of ProtocolData see no pending request.
                ProtocolData = null;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        #region Entering meeting status window
        /// <summary>
        /// Created on first show and owned by whichever window was the main window at that moment.
        /// CloseEnteringMeetingStatusWindow closes it and clears the field, because a closed WPF
        /// window cannot be shown again.
        /// </summary>
        private MeetingEnteringStatusWindow EnteringStatusWindow;

        /// <summary>
        /// Reuses the existing window when there is one, and brings it to the front on every call.
        /// </summary>
        public void ShowEnteringMeetingStatusWindow()
        {
            if (EnteringStatusWindow == null)
            {
                EnteringStatusWindow = new MeetingEnteringStatusWindow();
                EnteringStatusWindow.Owner = Application.Current.MainWindow;
            }

            EnteringStatusWindow.Show();
            EnteringStatusWindow.Activate();
        }

        public void CloseEnteringMeetingStatusWindow()
        {
            if (EnteringStatusWindow != null)
            {
                EnteringStatusWindow.Close();
                EnteringStatusWindow = null;
            }
        }
        #endregion

        #region Global members

        /// <summary>
        /// 自动更新检查的弹窗
        /// </summary>
        public bool AutoUpdaterPrompted { get; set; }

        /// <summary>
        /// NLog logger shared by all static and instance members of App.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Current login window, read by HandleAppProtocol to open the join panel for launch links;
        /// null when none has registered.
        /// </summary>
        public static LoginWindow LoginWindow { get; set; } = null;

        public static CustomerServiceChatWindow ServiceChatWindow { get; set; } = null;

        /// <summary>
        /// Buttons registered by the login and main windows. PrepareMeeting disables them while a
        /// meeting is being entered, and ReleaseMeeting enables them again; any still null are
        /// skipped.
        /// </summary>
        public static System.Windows.Controls.Button LoginBtnInLoginWindow { get; set; }

        public static System.Windows.Controls.Button JoinBtnInLoginWindow { get; set; }

        public static System.Windows.Controls.Button JoinBtnInMainWindow { get; set; }

        public static System.Windows.Controls.Button ShareScreenButtonInMainWindow { get; set; }

        public static System.Windows.Controls.Button ExclusiveUserQuickStartBtn { get; set; }

        public static System.Windows.Controls.Button ReturnLoginBtn { get; set; }

        public static System.Windows.Controls.Button ShareUserQuickStartBtn { get; set; }

        /// <summary>
        /// 应用是否由协议启动
        /// </summary>
        public bool AppStartedByProtocol { get; set; }

        /// <summary>
        /// 原有的自动登录设置
        /// </summary>
        public static bool OriginalAutoStartStatus { get; set; }

        /// <summary>
        /// 原有的记住密码设置
        /// </summary>
        public static bool OriginalRememberedMe { get; set; }

        /// <summary>
        /// Shared loading windows created by ThreadStartingPoint on the thread that runs it, and so
        /// bound to that thread's dispatcher.
        /// </summary>
        public static LoadingWindow loadingWindow;

        public static LoginLoadingWindow loginLoadingWindow;

        /// <summary>
        /// IM application key used both by NIM.ClientAPI.Init at startup and by every IM login in
        /// LogInIM.
        /// </summary>
        public static readonly string IMAppKey = "YOUR_IM_APP_KEY";

        /// <summary>
        /// Service instances shared by the static meeting and login code; SwitchAccount creates its
        /// own LoginService instead of using this one.
        /// </summary>
        public static ConferenceService ConferenceService = new ConferenceService();

        public static LoginService LoginService = new LoginService();

        public static AccountService AccountService = new AccountService();

        public static RecordService RecordService = new RecordService();

        public static AppService AppService = new AppService();

        /// <summary>
        /// True from a successful start or join call until ReleaseMeeting. While set, new start,
        /// join and tray-exit requests are refused. It takes the SDK call's result, so a failed
        /// call leaves it false.
        /// </summary>
        public static bool InMeetingProcess = false;

        public static RecordingFileConvertProgressWindow windowConvertProgress = null;

        /// <summary>
        ///  应用启动后，会进行库的初始化。库初始化成功后，才启用交互功能。该变量有利于实现上述交互要求。
        /// </summary>
        internal static int VideoSdkInitResult = 0;

        /// <summary>
        /// Set in OnStartup when auto login is about to run, so the protocol request is handled
        /// after login rather than after authentication. HandleAppProtocolAfterLogin clears it.
        /// </summary>
        internal static bool NeedHandleAppProtocolAfterLogin = false;

        /// <summary>
        /// True while the current request carries the full OpenAPI parameter set. PrepareMeeting
        /// and ReleaseMeeting use it to toggle the login button, and HandleMeetingEndEvent uses it
        /// to log the SDK out. ReleaseMeeting resets it.
        /// </summary>
        internal static bool IsOpenAPIUserMeeting = false;

        /// <summary>
        /// Credentials fetched for the OpenAPI account; null when the fetch failed or none was
        /// needed. VideoSdkAuthResultHandlerForLogin checks it before logging in.
        /// </summary>
        static internal SdkLoginInfoModel VideoSdkLoginInfo = null;

        /// <summary>
        /// Last authentication result from the SDK, written by VideoSdkAuthResultBaseHandler each
        /// time a result arrives. Callers branch on it to act now, wait, or retry.
        /// </summary>
        public static int SDKAuthResult { get; set; } = SafeNativeMethods.SDKAUTHRESULT_UNAUTHENTICATED;

        /// <summary>
        /// Updated on the UI thread by VideoSdkLoginResultBaseHandler and by the logout
        /// distributor. It decides whether a logout must come before a new SDK login.
        /// </summary>
        public static int VideoSdkLoginStatus { get; set; } = SafeNativeMethods.SDK_LN_Unlogin;


        /// <summary>
        /// Multicast chain run for each authentication result on the UI thread, through
        /// VideoSdkAuthResultDistributor. The base handler is the first target, so SDKAuthResult is
        /// already updated when the one-shot handlers added with += run. Delegates are immutable,
        /// so a handler that removes itself during the call does not change the list being invoked.
        /// </summary>
        internal delegate void HandleVideoSdkAuthResult(int nAuthResult);
        static internal HandleVideoSdkAuthResult VideoSdkAuthResultHandler = VideoSdkAuthResultBaseHandler;

        /// <summary>
        /// Single consumer of the next login result, replaced by assignment.
        /// VideoSdkLoginResultDistributor calls it after the base handler has stored the status.
        /// </summary>
        internal delegate void VideoSdkLoginResultHandler(int loginStatus);
        internal static VideoSdkLoginResultHandler VideoSdkLoginResultDelegate = null;

        /// <summary>
        /// Single consumer of the next logout event. The consumers shown set it back to null when
        /// they run.
        /// </summary>
        internal delegate void VideoSdkLogouttHandler();
        internal static VideoSdkLogouttHandler VideoSdkLogoutDelegate = null;

        private static AccountType _AccountType;

        /// <summary>
        /// 账号设置
        /// </summary>
        /// <returns></returns>
        public static AccountType AccountType
        {
            get
            {
                return _AccountType;
            }
            set
            {
                _AccountType = value;
            }
        }
        /// <summary>
        /// 是否支持新建成员
        /// </summary>
        public static bool IsSupportCreateNewUser { get; set; }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public static string PrivateMeetingNumber { get; set; }

        /// <summary>
        /// Cached personal meeting. The first read asks the server by PrivateMeetingNumber. While
        /// the result is null every read asks again, and setting the property replaces the cache.
        /// </summary>
        private static ConfigDataModel _privateMeeting = null;
        /// <summary>
        /// 个人会议模型
        /// </summary>
        /// <returns></returns>
        public static ConfigDataModel PrivateMeeting
        {
            get
            {
                if (_privateMeeting == null)
                {
                    _privateMeeting = ConferenceService.GetConfBymeetingNumber(PrivateMeetingNumber);
                }
                return _privateMeeting;
            }
            set
            {
                _privateMeeting = value;
            }
        }

        

        private static ViewModels.MeetingRoom _privateMeetingRoom = null;

        /// <summary>
        /// 个人会议室
        /// </summary>
        public static ViewModels.MeetingRoom PrivateMeetingRoom
        {
            // Returns the cached room at once. When the cache is empty, a background task is
            // started to fill it, so the first read usually returns null and a later read sees the
            // room. Every read made while the cache is still empty starts another task.
            get
            {
                if (_privateMeetingRoom == null)
                {
                    Task.Factory.StartNew(() =>
                    {
                        if (!string.IsNullOrEmpty(PrivateMeetingNumber))
                        {
                            RoomBasicDataModel room = ConferenceService.GetRoomDetails(PrivateRoomID);

                            if (room != null)
                            {
                                _privateMeetingRoom = new ViewModels.MeetingRoom()
                                {
                                    SeatNumber = room.RoomParties,
                                    Name = room.RoomName
                                };
                            }
                        }
                    });
                }
                return _privateMeetingRoom;
            }
            set
            {
                _privateMeetingRoom = value;
            }
        }
        /// <summary>
        /// 保存个人的会议室ID，用户界面定期刷新
        /// </summary>
        /// <returns></returns>
        public static string PrivateRoomID { get; set; }

        /// <summary>
        /// 用户的头像流
        /// </summary>
        public static byte[] UserAvatarBytes { get; set; } = null;

        /// <summary>
        /// 
        /// </summary>
        public static BitmapImage HeadPicutureBitmapImage { get; set; } = null;

        public static string HeadPictureUrl { get; set; } = null;
        /// <summary>
        /// 用户名
        /// </summary>
        /// <returns></returns>
        public static string UserName { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        /// <returns></returns>
        public static string UserID { get; set; }

        /// <summary>
        /// 登录的Token
        /// </summary>
        /// <returns></returns>
        public static string TokenID { get; set; }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public static string Password { get; set; }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public static string NickName { get; set; }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public static string SiteURL { get; set; }

        /// <summary>
        /// 个人会议室的容量
        /// </summary>
        /// <returns></returns>
        public static int PrivateMeetingRoomCapacity { get; set; }
       
        /// <summary>
        /// 是否支持发起直播
        /// </summary>
        internal static bool SupportLiveStreaming { get; set; } = false;

        /// <summary>
        /// 是否支持企业内部直播
        /// </summary>
        internal static bool SupportEnterpriseWebcast { get; set; } = false;

        /// <summary>
        /// 是否支持自定义直播
        /// </summary>
        internal static bool SupportCustomWebcast { get; set; } = false;

        /// <summary>
        /// 登录状态时，是否修改过密码
        /// </summary>
        public static bool PasswordNotChanged { get; set; }

        /// <summary>
        /// 登录状态时，获取手机号码
        /// </summary>
        public static string MobilePhoneNumber { get; set; }

        /// <summary>
        /// 是否支持IM
        /// </summary>
        public static bool SupportIM { get; set; }

        /// <summary>
        /// IM的账号
        /// </summary>
        public static string IMAccount { get; set; }

        /// <summary>
        /// IM认证
        /// </summary>
        public static string IMToken { get; set; }

        /// <summary>
        /// 本账号的部门ID
        /// </summary>
        public static string MyDepartmentId { get; set; }

        /// <summary>
        /// 本站点是否开启水印
        /// </summary>
        public static bool IsSiteSupportWatermark { get; set; }

        /// <summary>
        /// Zoom账号名称
        /// </summary>
        public static string ZoomAccountName { get; set; }

        /// <summary>
        /// Zoom账号密码
        /// </summary>
        public static string ZoomAccountPswd { get; set; }

        /// <summary>
        /// Zoom账号ID
        /// </summary>
        public static string ZoomUserId { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public static string UserEmail { get; set; }

        /// <summary>
        /// 是否禁止短信邀请
        /// </summary>
        public static bool DisableInviteBySMS { get; set; }


        /// <summary>
        /// 本账号的站点是否需要绑定的手机号码
        /// </summary>
        public static bool SiteNeedBindMobilePhoneNumber { get; set; } = false;

        /// <summary>
        /// 本账号是否已绑定了手机号码
        /// </summary>
        public static bool UserHasBoundMobilePhoneNumber { get; set; } = false;

        /// <summary>
        /// 
        /// </summary>
        public static bool ForceModifyPswd { get; set; } = false;

        /// <summary>
        /// 站点是否支持同声传译
        /// </summary>
        public static bool IsSupportInterpretation { get; set; } = false;
        
        /// <summary>
        /// 允许自动应用的认证错误结果
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        internal static bool IsRecoverableAuthError(int error)
        {
            // Seven results count as recoverable: connection and access-server timeouts or errors,
            // plus network, HTTP-response and web-API errors. For these, callers call AuthSdk
            // again; every other failure only shows a message.
            if (error == SafeNativeMethods.SDKAUTHRESULT_CONNECT_TIMEOUT ||
                error == SafeNativeMethods.SDKAUTHRESULT_CONNECT_ERROR ||
                error == SafeNativeMethods.SDKAUTHRESULT_ACCESSSERVER_TIMEOUT ||
                error == SafeNativeMethods.SDKAUTHRESULT_ACCESSSERVER_ERROR ||
                error == SafeNativeMethods.SDKAUTHRESULT_NETWORK_ERROR ||
                error == SafeNativeMethods.SDKAUTHRESULT_HTTPRESP_ERROR ||
                error == SafeNativeMethods.SDKAUTHRESULT_WEBAPI_ERROR)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        public static bool IMLoginSuccess { get; set; } = false;

        /// <summary>
        /// 网络研讨会创建成功，入会失败后，需要取消会议号，避免因频繁使用会议而因预定会议室数量消耗完毕后导致创建会议失败。——2020.6.29
        /// </summary>
        public static string MeetingIDToCancel { get; set; } = null;

        /// <summary>
        /// 输错账号的次数
        /// </summary>
        public static int WrongEnterAccountTimes { get; set; } = 0;

        /// <summary>
        /// 
        /// </summary>
        public static bool SDKAuthSuccess { get; set; } = false;

        /// <summary>
        /// Default meeting capacity. MeetingMaxCapacity starts at the same value and, being a
        /// mutable static field, can be changed while the app runs.
        /// </summary>
        public const uint kDefaultMeetingMaxCapacity = 500;

        public static uint MeetingMaxCapacity = 500;

        /// <summary>
        /// 并发数量/总容量，两种规则需要采用不同的处理方式
        /// 非0时，表示是并发数量规则
        /// 为0时，表示是原有的容量数量规则
        /// </summary>
        public static uint SiteConcurrentCount = 0;

        /// <summary>
        /// 被邀请对象的入会界面
        /// </summary>
        public static InviteInMeeting InvitationWindow { get; set; } = null;

        /// <summary>
        /// 
        /// </summary>
        public static void RefreshUI()
        {
            // Runs pending dispatcher work through DoEvents, so the screen updates while the
            // caller still holds the UI thread.
            DoEvents();
        }

        public static void PrepareStartMeeting(string meetingNumber = "")
        {
            PrepareMeeting(meetingNumber);
        }

        /// <summary>
        /// Tick handler of ConfRemaindTimer. It runs once, because the timer is stopped on the
        /// first tick and a tick arriving after Stop is ignored. The Tag value set by
        /// SetConfTimeReminderForNoneConcurrentMeeting is formatted into the reminder shown in a
        /// native message box.
        /// </summary>
        public void Timer_RemaindTime(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;

            if (timer == null || !timer.IsEnabled)
            {
                return;
            }

            timer.Stop();
            // Convert.ToInt32 takes the boxed value stored in Tag; a null Tag gives 0.
            int excess_time = Convert.ToInt32(timer.Tag);

            SafeNativeMethods.MessageBoxWnd("", string.Format(FindResource("confTimer_Remaind").ToString(), excess_time));
        }

        /// <summary>
        /// Asks the server how long until the reminder is due and arms ConfRemaindTimer. It always
        /// returns true. A null reply, a non-success status, a non-positive time or an interval too
        /// large for the timer all leave the timer unarmed. With remaind_time 600 and excess_time
        /// 5, the timer fires once after 600 seconds and puts 5 into the reminder text.
        /// </summary>
        public static bool SetConfTimeReminderForNoneConcurrentMeeting(string meetingNo, string isStart)
        {
            BaseService<ConfRemaindTimerDataModel> confRemaindTimerWebService = new BaseService<ConfRemaindTimerDataModel>("appapi/getConfRemaindTime");

            ConfRemaindModels model = new ConfRemaindModels()
            {
                meetingNumber = meetingNo,
                isStart = isStart
            };

            var response = confRemaindTimerWebService.PostData(model);

            if (response == null)
            {
                return true;
            }

            // The status arrives as a string, so the success code is compared in its decimal text
            // form.
            if (response.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
            {
                // Multiplied as a long so a large remaind_time cannot overflow int before the
                // check. Values above Int32.MaxValue milliseconds, about 2,147,483 seconds, exceed
                // what DispatcherTimer accepts and are skipped.
                var interval = response.remaind_time * 1000L;
                if (response.remaind_time <= 0 || interval > System.Int32.MaxValue)
                {
                    return true;
                }
                //告知界面创建定时器
                if (ConfRemaindTimer == null)
                {
                    // One timer is shared across meetings. A running one is stopped before it is
                    // rearmed, so only the newest reminder fires.
                    ConfRemaindTimer = new DispatcherTimer();
                }
                //如果旧的定时器正在运行，先停止
                else if (ConfRemaindTimer.IsEnabled)
                {
                    ConfRemaindTimer.Stop();
                }

                var timer = ConfRemaindTimer;
                timer.Tag = response.excess_time;
                // Removing before adding keeps exactly one subscription on the reused timer.
                // Otherwise each call would add another handler, and one tick would show the
                // reminder several times.
                timer.Tick -= (System.Windows.Application.Current as App).Timer_RemaindTime;
                timer.Tick += (System.Windows.Application.Current as App).Timer_RemaindTime;
                //设置定时器的间隔时长
                timer.Interval = TimeSpan.FromSeconds(response.remaind_time);
                //启动计时器
                timer.Start();
            }

            return true;
        }

        /// <summary>
        /// Refuses while another start or join is in progress. InMeetingProcess takes the SDK
        /// call's result, so a false return also leaves the app free for a new attempt.
        /// </summary>
        public static bool StartMeeting(string userId, string username, string token, string meetingNo, string cuid, string zak = null)
        {
            if (InMeetingProcess)
            {
                return false;
            }
            InMeetingProcess = Meeting.SharedInstance.StartMeeting(userId, username, token, meetingNo, cuid, zak);
            return InMeetingProcess;

        }

        /// <summary>
        /// Creates a new window on each call and passes secondsToClose through unchanged, with 0 as
        /// the default.
        /// </summary>
        public static void ShowSDKStyleMessageBox(string message, int secondsToClose = 0)
        {
            // 显现会议窗口上的提示
            SDKStyleMessageWindow window = new SDKStyleMessageWindow
            {
                Message = message,
                SecondsToClose = secondsToClose
            };

            window.Show();
        }

        /// <summary>
        /// Gate run before joining. It fails with a notice when a meeting is already being entered
        /// or the server refuses the join, and fails with only a log entry when meeting info cannot
        /// be fetched. For watermarked meetings the user must be logged in on the meeting's site.
        /// The site is SiteURL up to its first dot, so a SiteURL shaped a.b.c gives "a", which must
        /// equal SiteSign. meetingTopic is filled by the server query.
        /// </summary>
        internal static bool PreCheckJoinMeeting(string meetingNumber, ref string meetingTopic)
        {
            string message = string.Empty;

            if (InMeetingProcess)
            {
                // 进入会议的过程中，不处理新的启动请求
                ShowMainWindow();

                message = Application.Current.TryFindResource("AlreadyInMeeting").ToString();
                ShowSDKStyleMessageBox(message, 10);

                return false;
            }

            if (!ConferenceService.QueryCanJoinMeeting(meetingNumber, ref message, ref meetingTopic))
            {
                ShowMainWindow();

                ShowSDKStyleMessageBox(message, 10);
                return false;
            }

            var commonInfo = RalbeVikWebAPI.GetMeetingCommonInfo(meetingNumber, string.Empty);
            // Unlike the checks above, this failure shows no notice; only the log records it.
            if (commonInfo == null || commonInfo.Status != ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
            {
                logger.Error("failed to get meeting information.");
                return false;
            }

            if (commonInfo.WatermarkEnabled != 0)
            {
                // 该会议启用了水印，使用登录态的站点作为水印的内容， 此时需要进行特殊处理，如果未登录、登录后站点不同时，不允许入会。---- 2021.9.8

                if (VideoSdkLoginStatus == SafeNativeMethods.SDK_LN_Logined)
                {
                    // 判断当前登录的站点是否与开启水印的站点相同
                    string[] splitStr = SiteURL.Split('.');
                    string currentSite = string.Empty;
                    if (splitStr.Length > 0)
                    {
                        currentSite = splitStr[0];
                    }

                    if (commonInfo.SiteSign != currentSite)
                    {
                        ShowMainWindow();

                        message = Application.Current.TryFindResource("MeetingTips_LogedInUserSiteNotSame").ToString();
                        ShowSDKStyleMessageBox(message, 10);
                        return false;
                    }
                }
                else
                {
                    // Logged into the app but not into the video SDK: a different site is reported
                    // as a site mismatch, and even a matching site fails, asking the user to log
                    // in again. With no app user at all, the user is asked to log in.
                    if (!string.IsNullOrEmpty(UserName))
                    {
                        // 判断当前登录的站点是否与开启水印的站点相同
                        string[] splitStr = SiteURL.Split('.');
                        string currentSite = string.Empty;
                        if (splitStr.Length > 0)
                        {
                            currentSite = splitStr[0];
                        }

                        if (commonInfo.SiteSign != currentSite)
                        {
                            ShowMainWindow();

                            message = Application.Current.TryFindResource("MeetingTips_LogedInUserSiteNotSame").ToString();
                            ShowSDKStyleMessageBox(message, 10);
                            return false;
                        }

                        ShowMainWindow();

                        message = Application.Current.TryFindResource("MeetingTips_NeedReLoginToJoinMeeting").ToString();
                        ShowSDKStyleMessageBox(message, 10);
                        return false;

                    }
                    else
                    {
                        ShowMainWindow();

                        message = Application.Current.TryFindResource("MeetingTips_NeedLoginToJoinMeeting").ToString();
                        ShowSDKStyleMessageBox(message, 10);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Full join path: PreCheckJoinMeeting, then PrepareMeeting to disable the entry buttons,
        /// then the SDK join. Success stores the meeting number and the topic from the pre-check in
        /// history. An SDK failure or SDK exception runs ReleaseMeeting, while a network exception
        /// only shows a notice and returns false.
        /// </summary>
        public static bool JoinMeeting(string userName, string meetingNo, string uid, string cuid, string password = null, string webinarToken = null, bool turnOffAudio = false, bool turnOffVideo = false)
        {
            try
            {
                string meetingTopic = string.Empty;
                if (!PreCheckJoinMeeting(meetingNo, ref meetingTopic))
                {
                    return false;
                }

                // 布局会议界面
                PrepareMeeting(meetingNo);

                // InMeetingProcess takes the SDK join result directly. A true value keeps the
                // buttons disabled until a status callback leads to ReleaseMeeting.
                InMeetingProcess = Meeting.SharedInstance.JoinMeeting(userName, meetingNo, uid, cuid, password, webinarToken, turnOffAudio, turnOffVideo);
                if (InMeetingProcess)
                {
                    // 记录加入的会议信息
                    ConferenceService.SaveHistoryMeetingID(new MeetingHistoryItem()
                    {
                        MeetingID = meetingNo,
                        MeetingName = meetingTopic
                    });
                }
                else
                {
                    // 报错
                    ReleaseMeeting();
                }

                return InMeetingProcess;
            }
            catch (RalbeVikNetworkException)
            {
                ShowSDKStyleMessageBox(Application.Current.TryFindResource("common_connectionFailed").ToString(), 10);

                return false;
            }
            catch (RalbeVikSDKException ex)
            {
                ReleaseMeeting();
                ShowSDKStyleMessageBox(Application.Current.TryFindResource("JoinMeetingErrorPrompt").ToString() + " " + ex.Message, 10);

                return false;
            }
        }

        /// <summary>
        /// 切换账号，主要是进入会议界面的逻辑
        /// </summary>
        /// <param name="newStart">是否全新 启动应用进入会议</param>
        /// <param name="singleLogin">是否是单点登录过来的请求</param>
        /// <returns></returns>
        private static bool SwitchAccount(bool newStart, bool singleLogin = false, bool rememberMe = true, bool autoLogin = false)
        {
            // 应用启动时，账号已登录, base.SwitchAccount()中登录成功后会变更为已记住密码，此处需要记录账号设置的状态
            OriginalRememberedMe = !string.IsNullOrEmpty(Settings.Default.StoredUserName) && !string.IsNullOrEmpty(Settings.Default.StoredPwd);

            LoginService loginService = new LoginService();

            LoginDataModel loginModel = null;
            bool loginSuccess = false;
            // Single login uses the identity values carried in the link; otherwise the server is
            // asked to log in by meeting number. loginModel is read only when loginSuccess is
            // true.
            if (singleLogin)
            {
                loginSuccess = loginService.SingleLoginByParameters(
                                                                                                                                                    ProtocolData.UID,
                                                                                                                                                    ProtocolData.SiteSign,
                                                                                                                                                    ProtocolData.UName,
                                                                                                                                                    ProtocolData.TimeStamp,
                                                                                                                                                    ProtocolData.Token,
                                                                                                                                                    out loginModel);

            }
            else
            {
                loginSuccess = loginService.LoginByMeetingNumber(
                                                                                                                                                    ProtocolData.ConfNo,
                                                                                                                                                    out loginModel);
            }

            if (loginSuccess)
            {
                // With a user already logged in, the account is rewritten only when the link names
                // another user or comes from single login. For another user, the SDK and IM are
                // logged in again under the new account. Either way, the main window header is
                // refreshed with the name, site and avatar.
                if (!string.IsNullOrEmpty(UserName))
                {
                    if (UserName != loginModel.LoginName || singleLogin)
                    {
                        // 管理端再次访问时，不进行该设置，管理端程序关闭不会清除账号
                        // 登录成功后，将站点、账号写入配置
                        bool otherUser = UserName != loginModel.LoginName;
                        loginService.SetUpUserInfo(loginModel, loginModel.LoginName, loginModel.LoginPass, rememberMe, autoLogin);
                        if (otherUser)
                        {
                            LogInVideoSdkAndIM();
                        }

                        MainWindow mw = Application.Current.MainWindow as MainWindow;

                        mw.NickName = NickName;
                        mw.LoginName = UserName;
                        mw.SiteURL = SiteURL;
                        ImageBrush ib = new ImageBrush();
                        if (HeadPicutureBitmapImage != null)
                        {
                            ib.ImageSource = HeadPicutureBitmapImage;
                            ib.Stretch = Stretch.UniformToFill;
                            mw.avatarImageBrush = ib;
                            mw.PreviewAvatarImageBrush = ib;
                        }
                        else
                        {
                            // Without a picture the avatar shows the first letter of NickName in
                            // upper case, so "alice" shows "A".
                            mw.avatarTextImage = NickName.Substring(0, 1).ToUpperInvariant();
                        }
                       
                        mw.ForceRefresh();
                    }
                }
                else
                {
                    // 登录成功后，将站点、账号写入配置
                    loginService.SetUpUserInfo(loginModel, loginModel.LoginName, loginModel.LoginPass, rememberMe, autoLogin);

                    // 应用尚处于启动后，但进入过程中，此时启动会议需要改为手动登录
                    if (!newStart)
                    {
                        (Application.Current.MainWindow as LoginWindow).ForceManuallyLogin(singleLogin);
                    }
                    else
                    {
                        if (OriginalRememberedMe)
                        {
                            logger.Error("Remember has been checked");
                        }
                        else
                        {
                            logger.Error("Remember is not checked");
                        }

                        // 记录下原有的自动登录设置
                        OriginalAutoStartStatus = Settings.Default.AutoLogin;
                        // 对于应用程序启动后会议启动/加入者，默认开启自动登录
                        Settings.Default.AutoLogin = true;
                        // Saved straight away so the forced auto-login setting is on disk;
                        // OriginalAutoStartStatus, captured just before, keeps the earlier value.
                        Settings.Default.Save();
                    }
                }
            }

            return loginSuccess;
        }

        #endregion Global members

        #region Meeting properties

        /// <summary>
        /// Set by PrepareMeeting and cleared by ReleaseMeeting. Read by the invitation, live-stream
        /// and concurrent-prompt code; outside code can only read it through CurrentMeetingNumber.
        /// </summary>
        private static string _currentMeetingNumber;

        public static string CurrentMeetingNumber
        {
            get
            {
                return _currentMeetingNumber;
            }
        }

        /// <summary>
        /// Reset to 0 by ReleaseMeeting. IsConcurrentModeMeeting, cleared there too, decides
        /// whether host changes schedule the running-out prompt and show the increase button.
        /// </summary>
        public static int CurrentMeetingCapacity { get; set; } = 0;
        public static bool IsConcurrentModeMeeting { get; set; } = false;

        public static bool IsMeetingAutoIncreaseCapacity { get; set; } = false;
        public static int MeetingInitCapacity { get; set; } = 0;

        #endregion

        #region SDK Callbacks

        /// <summary>
        /// Delegates handed to native code are held in static fields for the life of the app. A
        /// temporary delegate could be garbage-collected while the SDK still holds its function
        /// pointer.
        /// </summary>
        static SafeNativeMethods.MeetingStatusChangedCallback callbackMeetingStatusChanged = OnMeetingStatusChanged;
        static SafeNativeMethods.VideoSDKButtonClickCallback callbackShowCallStatusListWindow = MeetingCallBusiness.OnShowCallStatusListWindow;
        static SafeNativeMethods.VideoSDKButtonClickCallback callbackShowIncreaseDurationAndCapacityWindow = OnShowIncreaseDurationAndCapacityWindow;
        static SafeNativeMethods.MeetingHostChangedCallback callbackMeetingHostChanged = OnMeetingHostChanged;
        static SafeNativeMethods.ShareStatusCallback ShareStatusCallback = OnShareStatusChanged;
        static SafeNativeMethods.CallbackDelegateOnRecording2MP4Done callbackRecording2MP4Done = OnRecording2MP4Done;
        static SafeNativeMethods.CallbackDelegateRecording2MP4Processing callbackRecording2MP4Processing = OnRecording2MP4Processing;

        /// <summary>
        /// Assigned in SetVideoSdkCallbacks and kept here for the same reason as the delegate
        /// fields above.
        /// </summary>
        private static SafeNativeMethods.OnInviteButtonClicked InviteBtnClickedEventHandler;
        private static SafeNativeMethods.OnParingH323Result PairH323Callback;
        private static SafeNativeMethods.OnCalloutStatusNotify CalloutStatusNotifier;
        private static SafeNativeMethods.OnInviteCalloutUserStatus CalloutPhoneStatusNotifier;

        #endregion

        #region SDK Event handlers


        /// <summary>
        /// Registers the in-meeting callbacks for the invite button, H.323 pairing, call-out
        /// status, call-out user status, live-stream button and identity expiry. It is called at
        /// the end of OnStartup, after the SDK has been initialized.
        /// </summary>
        private void SetVideoSdkCallbacks()
        {
            InviteBtnClickedEventHandler = delegate ()
            {
                // SDK 在其自身线程上回调；邀请窗口须在界面线程上创建
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.Invoke(InviteBtnClickedEventHandler);
                    return;
                }
                // Needs a current meeting number. The window is created by CreateInvitationWindow
                // when the meeting starts, or lazily here; it is then shown if hidden and brought
                // forward.
                if (!string.IsNullOrEmpty(CurrentMeetingNumber))
                {
                    if (InvitationWindow == null)
                    {
                        InvitationWindow = new InviteInMeeting()
                        {
                            ForceClose = false
                        };
                        InvitationWindow.InitializeMeetingInvitation(CurrentMeetingNumber);
                    }

                    if (InvitationWindow.Visibility != Visibility.Visible)
                    {
                        InvitationWindow.Show();
                    }

                    InvitationWindow.Activate();
                }
            };
            // Each handler is stored in its static field before being registered, so the native
            // side always points at a delegate that stays reachable.
            SafeNativeMethods.SetOnInviteBtnClickedFunc(InviteBtnClickedEventHandler);

            PairH323Callback = delegate (int parsingResult)
            {
                logger.Debug("onParseH323Callback:" + parsingResult.ToString());

                // Fans the result out to every registered receiver on the thread the SDK calls
                // from, without marshalling to the UI thread.
                foreach (var notificator in CallbackRegister.Instance.Receivers)
                {
                    notificator.ParseH323Callback(parsingResult);
                }
            };
            SafeNativeMethods.SetParingH323ResultFunc(PairH323Callback);

            CalloutStatusNotifier = delegate (int callOutStatus)
            {
                logger.Debug("onCalloutStatusNotify:" + callOutStatus.ToString());

                foreach (var notificator in CallbackRegister.Instance.Receivers)
                {
                    notificator.CalloutStatusNotifyCallback(callOutStatus);
                }
            };
            SafeNativeMethods.SetCalloutStatusNotifyFunc(CalloutStatusNotifier);

            CalloutPhoneStatusNotifier = delegate (int phoneStatus, int failedReason)
            {
                logger.Debug("onCalloutUserStatus:" + phoneStatus.ToString() + ";" + failedReason.ToString());

                foreach (var notificator in CallbackRegister.Instance.Receivers)
                {
                    notificator.CalloutUserStatusChanged(phoneStatus, failedReason);
                }
            };
            SafeNativeMethods.SetInviteCallOutUserStatus(CalloutPhoneStatusNotifier);

            // Tells the SDK that the app handles live-stream button clicks; the clicks then reach
            // LiveStreamBtnClicked.
            SafeNativeMethods.WantHandleLiveStreamClickedEvent(true);
            SafeNativeMethods.SetLiveStreamBtnClickedCallback(LiveStreamBtnClickedDelegate);

            // When the SDK reports an expired identity, HandleVideoSdkAuthExpiredEvent asks for
            // authentication again.
            SafeNativeMethods.SetAuthIndentityExpiredCallback(VideoSdkAuthExpiredCallback);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Marks a meeting as being entered. It records the meeting number, falling back to the
        /// personal meeting number when none is given, and disables every registered entry button.
        /// The number is recorded even when a start or join is already in progress, but the buttons
        /// are then left alone. The login button is disabled only for OpenAPI meetings, and
        /// ReleaseMeeting re-enables it under the same condition.
        /// </summary>
        public static void PrepareMeeting(string meetingNumber = "")
        {
            if (string.IsNullOrEmpty(meetingNumber))
            {
                meetingNumber = PrivateMeetingNumber;
            }
            _currentMeetingNumber = meetingNumber;


            if (InMeetingProcess)
            {
                return;
            }

            if (LoginBtnInLoginWindow != null && IsOpenAPIUserMeeting)
            {
                LoginBtnInLoginWindow.IsEnabled = false;
            }

            if (JoinBtnInLoginWindow != null)
            {
                JoinBtnInLoginWindow.IsEnabled = false;
            }
            if (ReturnLoginBtn != null)
            {
                ReturnLoginBtn.IsEnabled = false;
            }
            if (JoinBtnInMainWindow != null)
            {
                JoinBtnInMainWindow.IsEnabled = false;
            }

            if (ShareScreenButtonInMainWindow != null)
            {
                ShareScreenButtonInMainWindow.IsEnabled = false;
            }

            if (ExclusiveUserQuickStartBtn != null)
            {
                ExclusiveUserQuickStartBtn.IsEnabled = false;
            }
            if (ShareUserQuickStartBtn != null)
            {
                ShareUserQuickStartBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Replaces any open invitation window with a new one bound to CurrentMeetingNumber.
        /// ForceClose is set on the old window before Close and is false on the new one. Called
        /// when the SDK reports the meeting is in progress.
        /// </summary>
        public static void CreateInvitationWindow()
        {
            if (InvitationWindow != null)
            {
                InvitationWindow.ForceClose = true;
                InvitationWindow.Close();
                InvitationWindow = null;
            }

            InvitationWindow = new InviteInMeeting()
            {
                ForceClose = false
            };
            InvitationWindow.InitializeMeetingInvitation(CurrentMeetingNumber);
        }

        /// <summary>
        /// Undoes PrepareMeeting and clears meeting state after a failure, an end or an aborted
        /// attempt. It closes the invitation window, stops the reminder timer and re-enables the
        /// entry buttons. It also clears the meeting number, the capacity and the protocol-start
        /// flag, and closes the manual live-stream window.
        /// </summary>
        public static void ReleaseMeeting()
        {
            // Cleared first, so other code sees no meeting in progress even while the windows
            // below are closing.
            InMeetingProcess = false;
            IsConcurrentModeMeeting = false;

            if (InvitationWindow != null)
            {
                InvitationWindow.ForceClose = true;
                InvitationWindow.Close();
                InvitationWindow = null;
            }

            if (ConfRemaindTimer != null)
            {
                if (ConfRemaindTimer.IsEnabled)
                {
                    ConfRemaindTimer.Stop();
                }
            }

            // The login button is checked before IsOpenAPIUserMeeting is cleared below. Reversing
            // the two steps would leave it disabled after an OpenAPI meeting.
            if (LoginBtnInLoginWindow != null && IsOpenAPIUserMeeting)
            {
                LoginBtnInLoginWindow.IsEnabled = true;
            }

            IsOpenAPIUserMeeting = false;


            if (JoinBtnInLoginWindow != null)
            {
                JoinBtnInLoginWindow.IsEnabled = true;
            }
            if (ReturnLoginBtn != null)
            {
                ReturnLoginBtn.IsEnabled = true;
            }
            if (JoinBtnInMainWindow != null)
            {
                JoinBtnInMainWindow.IsEnabled = true;
            }
            if (ShareScreenButtonInMainWindow != null)
            {
                ShareScreenButtonInMainWindow.IsEnabled = true;
            }

            if (ExclusiveUserQuickStartBtn != null)
            {
                ExclusiveUserQuickStartBtn.IsEnabled = true;
            }
            if (ShareUserQuickStartBtn != null)
            {
                ShareUserQuickStartBtn.IsEnabled = true;
            }

            _currentMeetingNumber = null;

            CurrentMeetingCapacity = 0;

            // Assumes Application.Current is App. AppStartedByProtocol is cleared so the next
            // request is not treated as the one that launched the app.
            App app = Application.Current as App;
            if (app.AppStartedByProtocol)
            {
                app.AppStartedByProtocol = false;
            }

            ClosePushLiveStreamWindow();
        }
        #endregion

        #region SDK Callbacks

        /// <summary>
        /// One delegate instance reused by every DoEvents call to end its nested frame.
        /// </summary>
        private static DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);

        /// <summary>
        /// Check the SDK meeting status
        /// </summary>
        /// <param name="status"></param>
        /// <param name="reason"></param>
        static public void OnMeetingStatusChanged(int status, int reason)
        {
            // Called by the SDK. Dispatcher.Invoke blocks the calling thread until the UI thread
            // has handled the status, so statuses are handled one at a time in arrival order. The
            // callback is dropped when Application.Current is not an App.
            App app = Application.Current as App;
            if (app != null)
            {
                app.Dispatcher.Invoke(() => app.HandleMeetingStatusChangedEvent(status, reason));
            }
        }

        private static bool ImHost = false;

        private static void OnMeetingHostChanged(uint hostID)
        {
            App app = Application.Current as App;
            if (app != null)
            {
                // Same synchronous hand-off to the UI thread as OnMeetingStatusChanged, used for
                // host changes.
                app.Dispatcher.Invoke(() => app.HandleHostChangedEvent(hostID));
            }
        }

        /// <summary>
        /// Only an end-of-sharing status matters, and only while the app joined just to share the
        /// screen; the leave request is then posted to the UI thread.
        /// </summary>
        private static void OnShareStatusChanged(int status, uint userId)
        {
            // 自己结束共享，且是入会共享屏幕，则直接退会
            if (status == SafeNativeMethods.SHARESTATUS_END && JoinMeetingForShareScreen)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    logger.Info("leave meeting as self send end.");

                    SafeNativeMethods.LeaveMeeting(LeaveCommand.LeaveMeeting);
                }));
            }
        }

        private static IncreaseMeetingDurationAndCapacityWindow IncreaseDurationAndCapacityWindow = null;

        /// <summary>
        /// Posted to the UI thread because the SDK raises it. The window is created once and
        /// reused; each click refreshes the remaining concurrent count and resets the form before
        /// showing it.
        /// </summary>
        public static void OnShowIncreaseDurationAndCapacityWindow()
        {

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IncreaseDurationAndCapacityWindow == null)
                {
                    IncreaseDurationAndCapacityWindow = new IncreaseMeetingDurationAndCapacityWindow();
                }
                if (IncreaseDurationAndCapacityWindow != null)
                {
                    IncreaseDurationAndCapacityWindow.UpdateLeftAvailableConcurrentCount();

                    IncreaseDurationAndCapacityWindow.SetDefault();
                    IncreaseDurationAndCapacityWindow.Show();
                    IncreaseDurationAndCapacityWindow.Activate();
                }
            }));
        }

        /// <summary>
        /// Hides rather than closes so the same window can be shown again; before the first show it
        /// does nothing.
        /// </summary>
        private static void HideIncreaseDurationAndCapacityWindow()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IncreaseDurationAndCapacityWindow != null)
                {
                    IncreaseDurationAndCapacityWindow.Hide();
                }
            }));
        }

        /// <summary>
        /// 录制文件转换为MP4的进度：显示进度窗口
        /// </summary>
        private static void OnRecording2MP4Processing(int percentageOfProgress)
        {
            // The progress window is created on the first callback and reused. Each callback
            // updates the percentage and shows the window again.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (windowConvertProgress == null)
                {
                    windowConvertProgress = new RecordingFileConvertProgressWindow();
                }
                windowConvertProgress.SetConvertProgress(percentageOfProgress);
                windowConvertProgress.Show();
            }));
        }

        /// <summary>
        /// 录制文件转换为MP4结束：隐藏进度窗口
        /// </summary>
        private static void OnRecording2MP4Done(bool bsuccess, int iResult, IntPtr szPath)
        {
            // The outcome is only logged. The progress window is hidden whether or not the
            // conversion succeeded.
            logger.Info(string.Format(CultureInfo.InvariantCulture, "recording converted to mp4, success={0}, result={1}", bsuccess, iResult));
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (windowConvertProgress != null)
                {
                    windowConvertProgress.Hide();
                }
            }));
        }

        #endregion SDK Callbacks

        /// <summary>
        /// Set when a meeting is joined only to share the screen. While true, entering the meeting
        /// opens the share picker and ending the share leaves the meeting. FAILED and ENDED
        /// statuses reset it.
        /// </summary>
        public static bool JoinMeetingForShareScreen { get; set; } = false;

        #region Convenience methods


        /// <summary>
        /// Process SDK meeting status notifications
        /// </summary>
        /// <param name="status"></param>
        /// <param name="reason"></param>
        public void HandleMeetingStatusChangedEvent(int status, int reason)
        {
            // Runs on the UI thread via OnMeetingStatusChanged; statuses not listed below are
            // ignored.
            MeetingStatus ms = (MeetingStatus)status;
            switch (ms)
            {
                case MeetingStatus.MEETING_STATUS_CONNECTING:
                    // A new attempt clears the failure code, so an ENDED status later in this
                    // attempt shows its message unless a failure is recorded first.
                    LastMeetingFailCode = 0;

                    MeetingCallBusiness.StartCall();
                    break;
                case MeetingStatus.MEETING_STATUS_INMEETING:
                    // A fresh invitation window is bound to the meeting number recorded by
                    // PrepareMeeting.
                    CreateInvitationWindow();

                    if (JoinMeetingForShareScreen)
                    {
                        CheckAndShowShareSelectWindow();
                    }
                    break;
                case MeetingStatus.MEETING_STATUS_FAILED:
                    {
                        logger.Debug(string.Format("meeting failed, code={0}", reason));
                        // 重置为不是入会共享屏幕
                        JoinMeetingForShareScreen = false;
                        // HandleMeetingEndEvent runs before ReleaseMeeting because it reads
                        // IsOpenAPIUserMeeting, which ReleaseMeeting clears.
                        HandleMeetingEndEvent();

                        // Recorded so that an ENDED status following this failure does not show a
                        // second message.
                        LastMeetingFailCode = reason;

                        string message = GetMeetingFailMessage(reason);
                        if (!string.IsNullOrEmpty(message))
                        {
                            SDKStyleMessageWindow window = new SDKStyleMessageWindow
                            {
                                Message = message
                            };

                            window.Show();
                        }

                        // 会议结束首先发生，应用需要清理相关状态
                        ReleaseMeeting();

                        // The increase button is hidden at the end of every failed or ended
                        // meeting. HandleHostChangedEvent shows it again only for a host in
                        // concurrent mode.
                        SafeNativeMethods.SetIncreaseDurationAndCapacityButtonVisibility(SafeNativeMethods.INCREASEDURATIONANDCAPACITYBTN_INVISIBLE);

                        break;
                    }
                case MeetingStatus.MEETING_STATUS_ENDED:
                    {
                        logger.Debug(string.Format("meeting ended, code={0}", reason));
                        // 重置为不是入会共享屏幕
                        JoinMeetingForShareScreen = false;
                        HandleMeetingEndEvent();

                        // The end message is skipped when this attempt already failed.
                        // IsConcurrentModeMeeting still holds the meeting's value here, which
                        // GetMeetingEndedMessage needs to pick its wording, because ReleaseMeeting
                        // clears it only afterwards.
                        if (LastMeetingFailCode == 0)
                        {
                            string message = GetMeetingEndedMessage(reason);
                            if (!string.IsNullOrEmpty(message))
                            {
                                int secondsToClose = 6;
                                // The no-attendee case passes 0 instead of 6 as SecondsToClose.
                                if (reason == SafeNativeMethods.ENDED_BY_NOATTEE) // 无其他参会成员，会议结束
                                {
                                    secondsToClose = 0;
                                }

                                ShowSDKStyleMessageBox(message, secondsToClose);
                            }
                        }

                        // 会议结束首先发生，应用需要清理相关状态
                        ReleaseMeeting();

                        SafeNativeMethods.SetIncreaseDurationAndCapacityButtonVisibility(SafeNativeMethods.INCREASEDURATIONANDCAPACITYBTN_INVISIBLE);

                        break;
                    }
                default:
                    {
                        break;
                    }
            }

        }

        /// <summary>
        /// Shared cleanup for failed and ended meetings. It logs out an OpenAPI SDK session and
        /// stops and hides the concurrent-meeting prompts. It then starts the background cancel of
        /// MeetingIDToCancel and clears the call list.
        /// </summary>
        private void HandleMeetingEndEvent()
        {
            if (IsOpenAPIUserMeeting && VideoSdkLoginStatus == SafeNativeMethods.SDK_LN_Logined)
            {
                SafeNativeMethods.LogOut();
            }

            StopConcurrentMeetingPrompt();

            HideIncreaseDurationAndCapacityWindow();

            TryToCancelMeeting();

            MeetingCallBusiness.ClearCallList();

        }



        /// <summary>
        /// The new host is compared with this client's SDK user id. Becoming host in a
        /// concurrent-mode meeting schedules the running-out prompt and shows the increase button.
        /// Losing the host role hides the call list and, in concurrent mode, stops the prompt and
        /// hides the increase window and button.
        /// </summary>
        private void HandleHostChangedEvent(uint newHostID)
        {
            if (newHostID == SafeNativeMethods.GetMyID())
            {
                ImHost = true;

                if (IsConcurrentModeMeeting)
                {
                    PrepareConcurrentMeetingPrompt();

                    SafeNativeMethods.SetIncreaseDurationAndCapacityButtonVisibility(SafeNativeMethods.INCREASEDURATIONANDCAPACITYBTN_VISIBLE);
                }
            }
            else
            {
                ImHost = false;
                MeetingCallBusiness.HideCallStatusListWindow();
                if (IsConcurrentModeMeeting)
                {
                    StopConcurrentMeetingPrompt();
                    HideIncreaseDurationAndCapacityWindow();
                    SafeNativeMethods.SetIncreaseDurationAndCapacityButtonVisibility(SafeNativeMethods.INCREASEDURATIONANDCAPACITYBTN_INVISIBLE);
                }
            }
        }

        /// <summary>
        /// 主持人入会时，会议其他成员直播状态正在开启，需要通知服务器等待两秒取消会议，后再进行主持人的入会动作。
        /// 若入会中开启直播，入会失败会通知服务器。
        /// 此时，因收到开启直播命令，服务器会重新开启会议和重新登记直播信息，导致新开会议无法继续加入成员。
        /// 此外，由于开始直播的成员会收到开启直播信令、下达直播命令、主动发起直播信息三个状态，需要保证只有一个成功
        /// </summary>
        private static void TryToCancelMeeting()
        {
            // Runs off the UI thread. Only CONF_STATUS_IS_CPASSING is retried, once per second
            // until 5 seconds have passed since the first attempt. Attempts fall near 0, 1, 2, 3,
            // 4 and 5 seconds, and the last one stops the loop, so there are about six calls at
            // most. Success, any other code or an exception ends the loop.
            Task.Factory.StartNew(() =>
                {
                    if (!string.IsNullOrEmpty(MeetingIDToCancel))
                    {
                        DateTime startTime = DateTime.Now;

                        while (true)
                        {
                            try
                            {
                                var cancelResult = ConferenceService.CancelConf(MeetingIDToCancel);
                                if (cancelResult != ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                                {
                                    logger.Error("auto cancel meeting failed, code is " + cancelResult);
                                }
                                if (cancelResult == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                                {
                                    break;
                                }
                                else
                                {
                                    //存在需要重试的情况
                                    if (cancelResult == ((int)RalbeVikResultCode.CONF_STATUS_IS_CPASSING).ToString())
                                    {
                                        TimeSpan retryInterval = DateTime.Now - startTime;
                                        if (retryInterval.TotalMilliseconds < 5000)
                                        {
                                            Thread.Sleep(1000);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else {
                                        break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.Error(ex);
                                break;
                            }
                        }

                        // Emptied whether or not the cancel succeeded, so a later end event does
                        // not try to cancel the same meeting again.
                        MeetingIDToCancel = string.Empty;
                    }
                }
                );
        }

        /// <summary>
        /// 最近的会议失败原因代码
        /// </summary>
        private int LastMeetingFailCode = 0;

        /// <summary>
        /// 获取会议失败的原因
        /// </summary>
        /// <param name="reason"></param>
        /// <returns></returns>
        private static string GetMeetingFailMessage(int reason)
        {
            // Maps each known failure reason to its resource text. An unknown reason is formatted
            // into the generic template as {0}, so the user still sees the code.
            if (reason == SafeNativeMethods.FALID_BY_NETWORKERR)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_NETWORK_ERR").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_RECONNECTERR)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_RECONNECT_ERR").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_MMRERR)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_MMR_ERR").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_PASSWORDERR)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_PASSWORD_ERR").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_SESSIONERR)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_SESSION_ERR").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_MEEINGOVER)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_MEETING_OVER").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_MEETINGNOTSTART)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_MEETING_NOT_START").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_MEETINFONOTEXIST)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_MEETING_NOT_EXIST").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_MEETINGUSERFULL)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_MEETING_USER_FULL").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_CAPABILITY)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_CLIENT_INCOMPATIBLE").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_NOMMR)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_NO_MMR").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_CONFLOCKED)
            {
                return Application.Current.FindResource("MEETING_FAIL_CONFLOCKED").ToString();
            }
            else if (reason == SafeNativeMethods.FAILID_BY_ATTENDEE_JLFAILED)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_MEETING_RESTRICTED").ToString();
            }
            else if (reason == SafeNativeMethods.FA_BY_ATTENDEEJOINBEFOREHOST)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_MEETING_RESTRICTED_JBH").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_CANNOT_EMIT_WEBREQUEST)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_CANNOT_EMIT_WEBREQUEST").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_CAN_NOT_START_IN_TOKEN_EXPIRED)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_CANNOT_START_TOKENEXPIRE").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_VIDEO_ERR)
            {
                return Application.Current.TryFindResource("SESSION_VIDEO_ERR").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_AUDIO_AUTOSTARTERR)
            {
                return Application.Current.TryFindResource("SESSION_AUDIO_AUTOSTARTERR").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_WEBINAR_REGISTER_FULL)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_REGISTERWEBINAR_FULL").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_WEBINAR_HOSTREGISTER)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_REGISTERWEBINAR_HOSTREGISTER").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_WEBINAR_PANELISTREGISTER)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_REGISTERWEBINAR_PANELISTREGISTER").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_WEBINAR_DENIED_EMAIL)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_REGISTERWEBINAR_DENIED_EMAIL").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_WEB_AUTHENTICATION)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_ENFORCE_LOGIN").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_ZC_CERTIFICATE_Changed)
            {
                return Application.Current.TryFindResource("CONF_FAIL_ZC_CERTIFICATE_CHANGED").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_PERSONALMEETINGVANITY_NOTEXIST)
            {
                return Application.Current.TryFindResource("CONF_FAIL_VANITY_NOT_EXIST").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_WEBINARHAVE_SAMEEMAIL)
            {
                return Application.Current.TryFindResource("CONF_FAIL_JOIN_WEBINAR_WITHSAMEEMAIL").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_NOT_ALLOWHOSTSTARTMEETING)
            {
                return Application.Current.TryFindResource("CONF_FAIL_DISALLOW_HOST_MEETING").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_BY_WRITE_CONFIGFILE)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_WRITE_CONFIG_FILE").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_REASON_HTTP_JOIN_P2P_MEETINGS)
            {
                return Application.Current.TryFindResource("MEETING_FAIL_FORBID_TO_JOIN_INTERNAL_MEETING").ToString();
            }
            else if (reason == SafeNativeMethods.FALID_REASON_ATTENDEE_JOIN_REMOVE)
            {
                return Application.Current.TryFindResource("CONF_FAIL_REMOVED_BY_HOST").ToString();
            }
            else
            {
                string message = Application.Current.TryFindResource("MEETING_FAIL_UNKNOWN_ERR").ToString();
                return string.Format(CultureInfo.InvariantCulture, message, reason);
            }
        }

        private static string GetMeetingEndedMessage(int reason)
        {
            // Returns an empty string for unlisted reasons, which makes the caller show nothing.
            if (reason == SafeNativeMethods.ENDED_BY_KICK)
            {
                return Application.Current.TryFindResource("EndMeetingReason_KickByHost").ToString();
            }
            else if (reason == SafeNativeMethods.ENDED_BY_HOSTEND)
            {
                return Application.Current.TryFindResource("EndMeetingReason_EndByHost").ToString();
            }
            else if (reason == SafeNativeMethods.ENDED_BY_JBHTIMEOUT)
            {
                return Application.Current.TryFindResource("EndMeetingReason_JBHTimeOut").ToString();
            }
            else if (reason == SafeNativeMethods.ENDED_BY_NOATTEE)
            {
                return Application.Current.TryFindResource("EndMeetingReason_NoAttendee").ToString();
            }
            else if (reason == SafeNativeMethods.ENDED_BY_ANOTHERMEETINGSTART)
            {
                // The wording depends on IsConcurrentModeMeeting, which must still hold the
                // meeting's value when this runs.
                if (IsConcurrentModeMeeting)
                {
                    return Application.Current.TryFindResource("EndMeetingReason_HostStartAnotherMeeting_Concurrent").ToString();
                }
                else
                {
                    return Application.Current.TryFindResource("EndMeetingReason_HostStartAnotherMeeting").ToString();
                }
            }
            else if (reason == SafeNativeMethods.ENDED_BY_FREEMEETINGTP)
            {
                return Application.Current.TryFindResource("EndMeetingReason_FreeMeetingTimeOut").ToString();
            }
            else if (reason == SafeNativeMethods.ENDED_BY_NETWORKBROKEN)
            {
                return Application.Current.TryFindResource("EndMeetingReason_NetworkBroken").ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion convenience methods

        #region Video sdk callbacks

        /// <summary>
        /// First target of VideoSdkAuthResultHandler, so every authentication result is stored in
        /// SDKAuthResult before the one-shot handlers run. On success it enables automatic VoIP
        /// joining. It also registers the call-status list, increase-button, host-change and
        /// share-status callbacks, which are set only after a successful authentication. Every
        /// result is logged at error level.
        /// </summary>
        static private void VideoSdkAuthResultBaseHandler(int result)
        {
            SDKAuthResult = result;

            logger.Error("auth result: " + result.ToString(CultureInfo.InvariantCulture));

            if (result == SafeNativeMethods.SDKAUTHRESULT_SUCCESS)
            {
                SafeNativeMethods.SetAutoJoinVOIP(true);

                // 控制页面直接显示通话列表
                SafeNativeMethods.SetShowCallStatusListCallback(callbackShowCallStatusListWindow);

                SafeNativeMethods.SetIncreaseDurationAndCapacityButtonClickCallback(callbackShowIncreaseDurationAndCapacityWindow);
                SafeNativeMethods.SetMeetingHostChangedCallback(callbackMeetingHostChanged);

                // 设置共享屏幕状态事件回调
                SafeNativeMethods.SetShareStatusCallback(ShareStatusCallback);
            }
        }

        /// <summary>
        /// Carries out the pending request. Start or join runs the matching path and calls
        /// ReleaseMeeting on failure; appsso logs in through SwitchAccount; launch opens the join
        /// panel. Exceptions release the meeting, are logged and rethrown. ProtocolData is cleared
        /// in finally in every case, so a request is handled at most once and a second call does
        /// nothing.
        /// </summary>
        internal static void HandleAppProtocol()
        {
            if (ProtocolData == null)
            {
                return;
            }

            try
            {
                if (ProtocolData.ProtocolType == ProtocolType.Start)
                {
                    if (!StartMeetingByURLScheme(ProtocolData.UID, ProtocolData.UName, ProtocolData.Token, ProtocolData.ConfNo, ProtocolData.CUID, ProtocolData.ZAK))
                    {
                        ReleaseMeeting();
                    }
                }
                else if (ProtocolData.ProtocolType == ProtocolType.Join)
                {
                    if (!JoinMeeting(ProtocolData.UName, ProtocolData.ConfNo, ProtocolData.UID, ProtocolData.CUID, ProtocolData.Password, ProtocolData.WebinarToken, false, false))
                    {
                        ReleaseMeeting();
                    }
                }
                else if (ProtocolData.ProtocolType == ProtocolType.AutoLoginThenPassMeeting)
                {
                    // newStart is false because the app is already running. With no logged-in
                    // user, SwitchAccount then makes the login window switch to manual login.
                    SwitchAccount(false, singleLogin: true, rememberMe: false, autoLogin: true);
                }
                else if (ProtocolData.ProtocolType == ProtocolType.LaunchJoinWindow)
                {
                    // LoginWindow may be null, in which case only the main window is brought
                    // forward.
                    LoginWindow?.ShowJoinPanel();
                    ShowMainWindow();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in OnStartUp--StartMeeting");
                ReleaseMeeting();
                throw;
            }
            finally
            {
                ProtocolData = null;
            }
        }

        /// <summary>
        /// Runs HandleAppProtocol once the SDK is authenticated. On success it runs at once; when
        /// not yet authenticated it waits for the next result; on a recoverable error it waits
        /// after a new AuthSdk call; on other errors it never runs. The branching matches the
        /// OpenAPI path, but the notices last 15 seconds.
        /// </summary>
        internal static void HandleAppProtocolWhenAuthSuccess()
        {
            if (SDKAuthResult == SafeNativeMethods.SDKAUTHRESULT_UNAUTHENTICATED)
            {
                VideoSdkAuthResultHandler += VideoSdkAuthResultHandlerForHandleAppProtocol;
            }
            else if (SDKAuthResult == SafeNativeMethods.SDKAUTHRESULT_SUCCESS)
            {
                HandleAppProtocol();
            }
            else if (IsRecoverableAuthError(SDKAuthResult))
            {
                VideoSdkAuthResultHandler += VideoSdkAuthResultHandlerForHandleAppProtocol;

                int ret = SafeNativeMethods.AuthSdk("YOUR_SDK_APP_ID", "YOUR_SDK_APP_KEY");
                if (ret != (int)AuthSdkErrorCode.AUTHSDKERROR_SUCC)
                {
                    string msg = string.Format(CultureInfo.InvariantCulture, "failed to invoke AuthSdk, ret = {0}, {1}", ret, SDKAuthResult);
                    logger.Error(msg);
                    ShowAuthErrorMessage(SDKAuthResult, 15);

                    // AuthSdk did not start, so the queued handler is removed and will not fire on
                    // a later authentication.
                    VideoSdkAuthResultHandler -= VideoSdkAuthResultHandlerForHandleAppProtocol;
                }
            }
            else
            {
                logger.Error("failed to auth as uncommon error: " + SDKAuthResult.ToString(CultureInfo.InvariantCulture));
                ShowAuthErrorMessage(SDKAuthResult, 15);
            }
        }

        /// <summary>
        /// One-shot handler queued by HandleAppProtocolWhenAuthSuccess and OnStartup. On success it
        /// handles the request and swallows the exception that HandleAppProtocol rethrows after
        /// logging and releasing. On failure the error is shown. It removes itself after any
        /// result, so a later authentication does not replay the request.
        /// </summary>
        internal static void VideoSdkAuthResultHandlerForHandleAppProtocol(int result)
        {
            if (result == SafeNativeMethods.SDKAUTHRESULT_SUCCESS)
            {
                try
                {
                    HandleAppProtocol();
                }
                catch (Exception)
                {
                    VideoSdkAuthResultHandler -= VideoSdkAuthResultHandlerForHandleAppProtocol;
                }
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke((Action<int>)((error) =>
                {
                    ShowAuthErrorMessage(error, 10);
                }), result);
            }

            VideoSdkAuthResultHandler -= VideoSdkAuthResultHandlerForHandleAppProtocol;
        }

        /// <summary>
        /// One-shot handler for the OpenAPI path. On success it logs the SDK in with
        /// VideoSdkLoginInfo, or shows a notice when those credentials are null. On failure it
        /// shows the error. It stays subscribed only while the result is still "unauthenticated",
        /// waiting for a real outcome.
        /// </summary>
        internal static void VideoSdkAuthResultHandlerForLogin(int result)
        {
            if (result == SafeNativeMethods.SDKAUTHRESULT_SUCCESS)
            {
                if (VideoSdkLoginInfo != null)
                {
                    VideoSdkLoginResultDelegate = LoginResultHandlerForJoinMeeting;
                    SafeNativeMethods.LogIn(VideoSdkLoginInfo.LoginName, VideoSdkLoginInfo.LoginPswd);
                }
                else
                {
                    string message = Application.Current.TryFindResource("OpenAPI_GetLoginInfoError").ToString();
                    ShowSDKStyleMessageBox(message, 10);
                }
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke((Action<int>)((error) =>
                {
                    ShowAuthErrorMessage(error, 10);
                }), result);
            }

            if (result != SafeNativeMethods.SDKAUTHRESULT_UNAUTHENTICATED)
            {
                VideoSdkAuthResultHandler -= VideoSdkAuthResultHandlerForLogin;
            }
        }

        /// <summary>
        /// Called by the SDK. The handler field is read when the posted action runs, not when the
        /// callback arrives, so handlers added in between still receive this result.
        /// </summary>
        static private void VideoSdkAuthResultDistributor(int result)
        {
            // SDK 在其自身线程上回调；处理者会操作界面
            Application.Current.Dispatcher.BeginInvoke(new Action(() => VideoSdkAuthResultHandler?.Invoke(result)));
        }

        /// <summary>
        /// On identity expiry it queues a one-shot handler and asks for authentication again; if
        /// the request cannot be issued, the handler is removed at once. The base handler also runs
        /// for the new result and refreshes SDKAuthResult.
        /// </summary>
        static private void HandleVideoSdkAuthExpiredEvent()
        {
            VideoSdkAuthResultHandler += AuthResultHandlerForReAuth;
            int ret = SafeNativeMethods.AuthSdk("YOUR_SDK_APP_ID", "YOUR_SDK_APP_KEY");
            if (ret != (int)AuthSdkErrorCode.AUTHSDKERROR_SUCC)
            {
                logger.Error(string.Format(CultureInfo.InvariantCulture, "failed to call AuthSdk, error={0}", ret));
                VideoSdkAuthResultHandler -= AuthResultHandlerForReAuth;
            }
        }

        /// <summary>
        /// Only failures are reported; on success the base handler's work is enough. It removes
        /// itself after any result.
        /// </summary>
        static private void AuthResultHandlerForReAuth(int result)
        {
            if (result != SafeNativeMethods.SDKAUTHRESULT_SUCCESS)
            {
                Application.Current.Dispatcher.BeginInvoke((Action<int>)((error) =>
                {
                    ShowAuthErrorMessage(error, 10);
                }), result);
            }

            VideoSdkAuthResultHandler -= AuthResultHandlerForReAuth;
        }

        static SafeNativeMethods.CallbackDelegateAuthenticationReturn AuthCallback = VideoSdkAuthResultDistributor;
        static SafeNativeMethods.IndentityExpiredCallback VideoSdkAuthExpiredCallback = HandleVideoSdkAuthExpiredEvent;

        // 登录openapi状态的用户启动会议
        static private void StartOpenAPIUserMeeting(string meetingNumber, string CUID = null)
        {
            try
            {
                string message = string.Empty;
                string meetingTopic = string.Empty;
                if (!ConferenceService.QueryCanJoinMeeting(meetingNumber, ref message, ref meetingTopic))
                {
                    ShowMainWindow();

                    ShowSDKStyleMessageBox(message, 10);
                    return;
                }


                PrepareStartMeeting(meetingNumber);

                // Comparing with SUCCESS turns the SDK return code into the in-progress flag.
                InMeetingProcess = SafeNativeMethods.LoggedInUserStartMeeting2(meetingNumber, CUID, NickName) == SafeNativeMethods.SUCCESS;

                if (!InMeetingProcess)
                {
                    ReleaseMeeting();
                }
            }
            catch (RalbeVikNetworkException)
            {
                ShowSDKStyleMessageBox(Application.Current.TryFindResource("common_connectionFailed").ToString(), 10);

                return;
            }
        }

        // 登录openapi状态的用户加入会议
        static private void JoinOpenAPIUserMeeting(string meetingNumber, string name, string CUID = null, string meetingPswd = null, string webinarToken = null)
        {
            try
            {
                string message = string.Empty;
                string meetingTopic = string.Empty;
                if (!ConferenceService.QueryCanJoinMeeting(meetingNumber, ref message, ref meetingTopic))
                {
                    ShowMainWindow();

                    ShowSDKStyleMessageBox(message, 10);
                    return;
                }

                PrepareMeeting(meetingNumber);

                InMeetingProcess = SafeNativeMethods.JoinMeeting(name, meetingNumber, null, CUID, meetingPswd, webinarToken) == SafeNativeMethods.SUCCESS;

                if (!InMeetingProcess)
                {
                    ReleaseMeeting();
                }
            }
            catch (RalbeVikNetworkException)
            {
                ShowSDKStyleMessageBox(Application.Current.TryFindResource("common_connectionFailed").ToString(), 10);

                return;
            }
        }

        /// <summary>
        /// Login-result consumer for OpenAPI requests. Only a logged-in status acts, and only when
        /// a start or join is pending; ProtocolData is then cleared, so a later login result that
        /// still reaches this delegate finds nothing to do. Other statuses leave ProtocolData
        /// pending.
        /// </summary>
        static private void LoginResultHandlerForJoinMeeting(int loginStatus)
        {
            if (loginStatus == SafeNativeMethods.SDK_LN_Logined)
            {
                if (ProtocolData == null)
                {
                    return;
                }
                if (ProtocolData.ProtocolType == ProtocolType.Start)
                {
                    StartOpenAPIUserMeeting(ProtocolData.ConfNo, ProtocolData.CUID);
                }
                else if (ProtocolData.ProtocolType == ProtocolType.Join)
                {
                    JoinOpenAPIUserMeeting(ProtocolData.ConfNo, ProtocolData.UName, ProtocolData.CUID, ProtocolData.Password, ProtocolData.WebinarToken);
                }

                ProtocolData = null;
            }
        }

        /// <summary>
        /// Runs ahead of the delegate for every login result. It clears the pending flag and stores
        /// the status that later checks read.
        /// </summary>
        static private void VideoSdkLoginResultBaseHandler(int loginStatus)
        {
            VideoSdkAccountLoginPending = false;
            VideoSdkLoginStatus = loginStatus;
        }

        /// <summary>
        /// Posts to the UI thread. The base handler runs first, so VideoSdkLoginStatus and the
        /// pending flag are current when VideoSdkLoginResultDelegate runs.
        /// </summary>
        static private void VideoSdkLoginResultDistributor(int loginStatus)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                VideoSdkLoginResultBaseHandler(loginStatus);
                VideoSdkLoginResultDelegate?.Invoke(loginStatus);
            }));
        }

        /// <summary>
        /// Marks the SDK as logged out before the logout consumer runs, so a consumer that starts a
        /// new login sees the right state.
        /// </summary>
        static private void VideoSdkLogoutEventDistributor()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                VideoSdkLoginStatus = SafeNativeMethods.SDK_LN_Unlogin;

                VideoSdkLogoutDelegate?.Invoke();
            }));
        }

        /// <summary>
        /// Logout consumer used when an OpenAPI request arrives while another account is logged in.
        /// It continues the request, then clears itself so later logouts trigger nothing.
        /// </summary>
        static private void VideoSdkLogoutHanlderForJoinMeeting()
        {
            HandleOpenAPIUserRequestWhenAppIsRunning();

            VideoSdkLogoutDelegate = null;
        }

        /// <summary>
        /// Kept in static fields for the life of the app and registered in OnStartup before the SDK
        /// is initialized.
        /// </summary>
        static SafeNativeMethods.LoginCallback LoginCallback = VideoSdkLoginResultDistributor;
        static SafeNativeMethods.LogoutCallback LogoutCallback = VideoSdkLogoutEventDistributor;

        #endregion Video sdk callbacks

        #region Live Stream

        /// <summary>
        /// Called by the SDK when a proxy asks for credentials. When a user name is configured, it
        /// supplies the user name and password loaded by LoadProxySettings and returns true;
        /// otherwise it returns false.
        /// </summary>
        static private bool OnSetProxyCredential()
        {
            if (ProxyModel.Instance != null && !string.IsNullOrEmpty(ProxyModel.Instance.ProxyUserName))
            {
                logger.Info("video lib require proxy credential.");

                SafeNativeMethods.SetProxyAuthentication(
                     ProxyModel.Instance.ProxyUserName,
                     ProxyModel.Instance.ProxyPassword);

                return true;
            }

            logger.Info("user did not set any valid proxy credential.");
            return false;
        }

        static SafeNativeMethods.ProxyNeedAuthInfoCallback SetProxyCredentialCallback = OnSetProxyCredential;

        /// <summary>
        /// Handles the SDK's live-stream button. It fetches the meeting's webcast settings and,
        /// when the stream URL, key and live URL are all non-empty, asks the SDK to push the
        /// stream. A null reply, an empty field or a non-success result opens the manual push
        /// window on the UI thread instead. The web request runs on whatever thread the SDK calls
        /// from.
        /// </summary>
        private static void LiveStreamBtnClicked()
        {
            MeetingWebcastInfoModel webcastInfo = RalbeVikWebAPI.GetMeetingWebcastInfo(CurrentMeetingNumber);

            if (webcastInfo != null
                && !string.IsNullOrEmpty(webcastInfo.StreamUrl)
                && !string.IsNullOrEmpty(webcastInfo.StreamKey)
                && !string.IsNullOrEmpty(webcastInfo.LiveUrl)
                )
            {
                // 调用视频库进行直播推流
                int result = SafeNativeMethods.StartPushLiveStream(webcastInfo.StreamUrl, webcastInfo.StreamKey, webcastInfo.LiveUrl);
                if (result == (int)SafeNativeMethods.StartPushLiveStreamResult.SUCCESS)
                {
                    return;
                }
            }

            // 发生错误时，弹出手动推流界面
            Application.Current.Dispatcher.BeginInvoke((Action)delegate ()
            {
                ShowPushLiveStreamWindow();
            });
        }

        private static PushLiveStreamWindow ManuallyPushLiveStreamWindow = null;

        /// <summary>
        /// Created once and reused; each call shows the same window again.
        /// </summary>
        private static void ShowPushLiveStreamWindow()
        {
            if (ManuallyPushLiveStreamWindow == null)
            {
                ManuallyPushLiveStreamWindow = new PushLiveStreamWindow();
            }

            ManuallyPushLiveStreamWindow.Show();
        }

        /// <summary>
        /// Called from ReleaseMeeting when a meeting is cleaned up.
        /// </summary>
        private static void ClosePushLiveStreamWindow()
        {
            if (ManuallyPushLiveStreamWindow != null)
            {
                ManuallyPushLiveStreamWindow.Close();
            }
        }


        static SafeNativeMethods.LiveStreamBtnClickedCallback LiveStreamBtnClickedDelegate = LiveStreamBtnClicked;
        #endregion Live Stream

        /// <summary>
        /// Product name, replaced with "SydaTia.msi" by ChangeProductNameForMsiInstallation when
        /// IsInstallTypeMsi is true.
        /// </summary>
        internal static string AppProductName = "SydaTia";
        /// <summary>
        /// True only when HKLM\SOFTWARE\SydaTia has an InstallType string equal to "MSI", in any
        /// case. An absent key or value gives false. Any exception, including a non-string value
        /// failing the cast, is logged and gives false.
        /// </summary>
        internal static bool IsInstallTypeMsi()
        {
            try
            {
                using (Microsoft.Win32.RegistryKey sydaTiaRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\SydaTia"))
                {
                    if (sydaTiaRegKey != null)
                    {
                        string installType = (string)sydaTiaRegKey.GetValue("InstallType");
                        if (!string.IsNullOrEmpty(installType) && installType.Equals("MSI", StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                logger.Info(ex);
                return false;
            }
        }

        private static void ChangeProductNameForMsiInstallation()
        {
            if(IsInstallTypeMsi())
            {
                AppProductName = "SydaTia.msi";
            }
        }

        #region Process application startup
        /// <summary>
        /// Single reminder timer shared by every meeting.
        /// SetConfTimeReminderForNoneConcurrentMeeting arms it, and ReleaseMeeting stops it.
        /// </summary>
        public static DispatcherTimer ConfRemaindTimer { get; set; } = null;

        /// <summary>
        /// The order matters. Log folders and the HTTP client come first, then the settings
        /// upgrade, argument parsing, exception hooks, language, tray icon, proxy and IM. Protocol
        /// handler setup and SDK callbacks follow, and SDK initialization comes last, because its
        /// authentication result drives any handler queued before it. Failures inside the main try
        /// block are only logged, so the app keeps running with whatever parts succeeded.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            RalbeVikHttpClientWrapper.UnsafeNativeMethods.SetHttpClientLogFolderName(kLogFolderName);
            SafeNativeMethods.SetLogFolderName(kLogFolderName);
            SafeNativeMethods.SetWebPortalDomain("https://videoportal.example");

            // A non-zero return means initialization failed; it is only logged and startup
            // continues.
            if (RalbeVikHttpClientWrapper.UnsafeNativeMethods.InitializeHttpClient() != 0)
            {
                logger.Error("failed to init http client lib.");
            }

            // 首次运行时复位设置；登录尝试的锁定列表
            BrisaLinInitTask.Start();

            try
            {
                // Settings.Default.Upgrade copies user settings from the previous application
                // version. CallUpgrade guards it and is cleared and saved straight away, so it
                // runs once. Afterwards, an enabled proxy of any non-HTTP type is switched to
                // HTTP.
                if (Settings.Default.CallUpgrade)

                {
                    logger.Info("upgrade config.");

                    Settings.Default.Upgrade();

                    Settings.Default.CallUpgrade = false;

                    Settings.Default.Save();

                    int proxySettingType = Settings.Default.ProxySettingType;
                    if (Settings.Default.ProxyEnable && proxySettingType != (int)ProxyModel.ProxySettingTypes.ProxySettingTypeHttp)
                    {
                        Settings.Default.ProxySettingType = (int)ProxyModel.ProxySettingTypes.ProxySettingTypeHttp;
                        Settings.Default.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Debug(ex);
            }
            // IM support and IM login state start false on every launch; login code sets them
            // later.
            SupportIM = false;
            IMLoginSuccess = false;

            logger.Info("OS Version: " + Environment.OSVersion.Version.ToString());
            string appVersion = "App Version: " + typeof(App).Assembly.GetName().Version.ToString();
            logger.Info(appVersion);
            // Guard against task exceptions
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            logger.Debug("OnStartup -- 1");
            // 处理从协议启动的请求（网办系统触发启动本应用）
            if (!string.IsNullOrEmpty(e.Args.FirstOrDefault()))
            {
                // Only the first argument is used, as it stands, whereas later launches search for
                // --url. After a language restart the same arguments come back, so they are
                // skipped to avoid repeating the original request.
                if (!Settings.Default.IsRestarting)
                {
                    logger.Debug("OnStartup -- 1.1");
                    ParseParameters(e.Args.FirstOrDefault());
                    logger.Debug("OnStartup -- 1.2");

                    // 记录进入会议操作
                    OperationLog.LogAsync("PROTOCAL_MEETING_JOIN_START", e.Args.FirstOrDefault());
                }
            }
            // Cleared after the check above, so the next normal launch parses its argument again.
            if (Settings.Default.IsRestarting)
            {
                Settings.Default.IsRestarting = false;
                Settings.Default.Save();
            }

            logger.Debug("OnStartup -- 2");
            // Exceptions on the UI thread are shown and marked handled. Exceptions on other
            // threads go to CurrentDomain_UnhandledException.
            Application.Current.DispatcherUnhandledException +=
                App_OnDispatcherUnhandledException;

            // 对于非UI线程触发的异常
            AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            logger.Debug("OnStartup -- 3");

            try
            {
                logger.Debug("OnStartup -- 4");
                // 设置语言，尽量设置为与操作系统一致。不支持的默认设置为英文
                // en-us zh-cn
                // 中文语言code：zh-hans-cn
                if (string.IsNullOrEmpty(Settings.Default.Culture))
                {
                    // Runs only while no culture is stored, and follows the system UI culture. Any
                    // name starting with "zh-", such as "zh-Hans-CN", gives zh-cn; anything else,
                    // such as "de-DE", gives en-us. The choice is saved so later launches skip
                    // this test.
                    if (Thread.CurrentThread.CurrentUICulture.Name.StartsWith("zh-", StringComparison.OrdinalIgnoreCase))
                    {
                        Settings.Default.Culture = "zh-cn";
                    }
                    else
                    {
                        Settings.Default.Culture = "en-us";
                    }
                    Settings.Default.Save();
                }
                logger.Debug("OnStartup -- 5");

                // Load the resource files
                ResourceDictionary dictionary = new ResourceDictionary();
                // Only zh-cn, ignoring case and surrounding spaces, loads the Chinese dictionary;
                // any other stored value loads English. Slot 0 of MergedDictionaries is replaced,
                // so it must already exist and hold the language dictionary.
                if (Settings.Default.Culture.Trim().ToLower() == "zh-cn")
                {
                    dictionary.Source = new Uri("/Langs/zh_cn.xaml", UriKind.Relative);
                }
                else
                {
                    dictionary.Source = new Uri("/Langs/en_us.xaml", UriKind.Relative);
                }
                Application.Current.Resources.MergedDictionaries[0] = dictionary;
                logger.Debug("language setting finished");

                // 托盘图标
                RemoveTrayIcon();
                logger.Debug("add tray icon.");
                // AddTrayIcon returns early when an icon exists, so removing the icon just before
                // ensures it is rebuilt with the newly loaded texts.
                AddTrayIcon();

                // Loaded before the SDK is initialized, so the proxy credential callback
                // registered below has values to supply.
                LoadProxySettings();


                // init im sdk
                NimConfig config = new NimConfig();
                config.CommonSetting = new SdkCommonSetting();
                config.AppKey = IMAppKey;
                config.CommonSetting.UseHttps = true;

                // The IM library is set up with HTTPS. On success the kick-out and
                // incoming-message handlers are registered; on failure startup continues without
                // IM.
                if (NIM.ClientAPI.Init(IMAppKey, "IMData", "", config))
                {
                    NIM.ClientAPI.RegKickoutCb(MeetingCallBusiness.IMKickoutResultHandler);
                    NIM.TalkAPI.OnReceiveMessageHandler = MeetingCallBusiness.ReceiveMessageHandler;
                }
                else
                {
                    logger.Error("failed to initialize IM library.");
                }
                logger.Debug("finish init IM module.");

                #region Solve request from openapi start/join
                // The following code segment is relative to openapi start/join request from browser.
                if (ProtocolData != null)
                {
                    // A request came with the first launch. appsso links log in through
                    // SwitchAccount right away with newStart true. Launch links need no further
                    // work and do not count as a protocol start.
                    AppStartedByProtocol = true;

                    // 自动登录
                    if (ProtocolData.ProtocolType != ProtocolType.Start)
                    {
                        if (ProtocolData.ProtocolType == ProtocolType.AutoLoginThenPassMeeting)
                        {
                            SwitchAccount(true, singleLogin: true, rememberMe: false, autoLogin: true);
                        }
                        else if (ProtocolData.ProtocolType == ProtocolType.LaunchJoinWindow)
                        {
                            // 另开入会窗口
                            // 不进行任何操作
                            AppStartedByProtocol = false;
                        }
                    }

                    // 账号登录
                    IsOpenAPIUserMeeting = false;
                    // Same five-field test as in SignalExternalCommandLineArgs. When it passes,
                    // the credentials are fetched now and used once authentication or login
                    // completes.
                    if (!string.IsNullOrEmpty(ProtocolData.OpenAPISiteSign) &&
                        !string.IsNullOrEmpty(ProtocolData.OpenAPIUserId) &&
                        !string.IsNullOrEmpty(ProtocolData.OpenAPILoginName) &&
                        !string.IsNullOrEmpty(ProtocolData.TimeStamp) &&
                        !string.IsNullOrEmpty(ProtocolData.RalbeVikAccessToken))
                    {
                        IsOpenAPIUserMeeting = true;
                    }
                    if (IsOpenAPIUserMeeting)
                    {
                        // URL openapi账号登录的自动登录默认设置为false
                        Settings.Default.AutoLogin = false;

                        // 处理openapi账号登录的用户，获取登录信息
                        try
                        {
                            bool isStartMeeting = ProtocolData.ProtocolType == ProtocolType.Start;
                            VideoSdkLoginInfo = RalbeVikWebAPI.GetSdkLoginInfo(
                                ProtocolData.OpenAPISiteSign,
                                ProtocolData.OpenAPIUserId,
                                ProtocolData.OpenAPILoginName,
                                ProtocolData.TimeStamp,
                                ProtocolData.RalbeVikAccessToken,
                                isStartMeeting);

                            if (VideoSdkLoginInfo == null)
                            {
                                logger.Error("failed to get video sdk login info.");
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex);
                        }
                    }

                    // 自动登录
                    if (LoginService.GetAutoLoginStatus())
                    {
                        // With auto login, the request waits for HandleAppProtocolAfterLogin.
                        // Without it, a one-shot handler waits for the SDK authentication result:
                        // the OpenAPI login handler or the plain protocol handler.
                        NeedHandleAppProtocolAfterLogin = true;
                    }
                    else
                    {
                        // 关于会议请求异常的处理，异常直接通过MessageBox进行提示。
                        // 关于账号登录未完成，待完成登录后，直接通过开启会议、加入会议的启动逻辑完成。
                        // 此处针对会议请求的账号是否完成登录，采用不同的时机处理请求。
                        // 针对这个问题，研究ioc的三种方式----2020.4.18(均不太适合当前项目)，设置一个全局变动记录。
                        NeedHandleAppProtocolAfterLogin = false;

                        if (IsOpenAPIUserMeeting)
                        {
                            VideoSdkAuthResultHandler += VideoSdkAuthResultHandlerForLogin;
                        }
                        else
                        {
                            VideoSdkAuthResultHandler += VideoSdkAuthResultHandlerForHandleAppProtocol;
                        }
                    }
                }
                #endregion Solve request from openapi start/join

                logger.Debug("OnStartup -- 6");

                // Set sdk callbacks
                SafeNativeMethods.SetProxyNeedAuthInfoCallback(SetProxyCredentialCallback);
                // Login and logout callbacks go to distributors that post to the UI thread. They
                // are set before Initialize, as is the proxy callback above.
                SafeNativeMethods.SetLoginCallback(LoginCallback);
                SafeNativeMethods.SetLogoutCallback(LogoutCallback);

                // 设置硬件加速为否，关闭时间限制信息错误提示
                SafeNativeMethods.DisableMeetingTimeErrorPrompt((int)DisableHardwareAccelerationDataType.Disable);
                SafeNativeMethods.DisableViewerAnnotate((int)DisableAnnotateDataType.Disable);
                SafeNativeMethods.SetInfoButtonVisibility(false);

                // Initialize the video lib
                logger.Debug("initialize video library begin.");
                // Initialize receives the culture plus the status, authentication and recording
                // callbacks. The authentication result arrives later through AuthCallback and runs
                // the handlers queued above. The return value is kept in VideoSdkInitResult.
                VideoSdkInitResult = Meeting.SharedInstance.Initialize(Settings.Default.Culture, callbackMeetingStatusChanged, AuthCallback, callbackRecording2MP4Done, callbackRecording2MP4Processing);
                logger.Debug("initialize video library return, result = " + VideoSdkInitResult.ToString());
                Meeting.SharedInstance.SetFixedRecordingPath();

                // Registered after Initialize, as the last step of startup.
                SetVideoSdkCallbacks();
            }
            catch (Exception ex)
            {
                // An exception in any step above is logged, the remaining steps in the block are
                // skipped, and startup continues.
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Start path for non-OpenAPI links. HandleAppProtocol calls it with meetingNo taken from
        /// ProtocolData.ConfNo, so both name the same meeting. It fails with a notice when a
        /// meeting is already being entered, the server refuses, or meeting info is null. With no
        /// logged-in user a watermarked meeting is refused. With a user, that user must be the
        /// meeting's LoginName, and a watermarked meeting also needs an SDK login.
        /// </summary>
        private static bool StartMeetingByURLScheme(string userId, string username, string token, string meetingNo, string cuid, string zak)
        {
            try
            {
                string message = string.Empty;

                if (InMeetingProcess)
                {
                    // 进入会议的过程中，不处理新的启动请求
                    ShowMainWindow();

                    message = Application.Current.TryFindResource("AlreadyInMeeting").ToString();
                    ShowSDKStyleMessageBox(message, 10);
                    return false;
                }

                string meetingTopic = string.Empty;
                if (!ConferenceService.QueryCanJoinMeeting(ProtocolData.ConfNo, ref message, ref meetingTopic))
                {
                    ShowMainWindow();

                    ShowSDKStyleMessageBox(message, 10);
                    return false;
                }

                var commonInfo = RalbeVikWebAPI.GetMeetingCommonInfo(meetingNo, string.Empty);
                if (commonInfo == null)
                {
                    ShowMainWindow();

                    ShowSDKStyleMessageBox(Application.Current.TryFindResource("common_connectionFailed").ToString(), 10);
                    return false;
                }

                if (string.IsNullOrEmpty(UserName))
                {
                    //  该会议启用了水印，需要登录账户才允许入会。此时伴随着处理：如果应用未登录，开启自动登录，登录后自动入会 ----2021.5.8
                    if (commonInfo.WatermarkEnabled != 0)
                    {
                        ShowMainWindow();

                        message = Application.Current.TryFindResource("MeetingTips_NeedLoginToStartMeeting").ToString();
                        ShowSDKStyleMessageBox(message, 10);
                        return false;
                    }
                }
                else
                {
                    if (commonInfo.LoginName != UserName)
                    {
                        ShowMainWindow();

                        message = Application.Current.TryFindResource("MeetingTips_LogedInUserNotTheHost").ToString();
                        ShowSDKStyleMessageBox(message, 10);
                        return false;
                    }
                    else
                    {
                        // 已登录，视频会议访问地址必须是站点登录时的站点域名
                        if (commonInfo.WatermarkEnabled != 0 && VideoSdkLoginStatus != SafeNativeMethods.SDK_LN_Logined)
                        {
                            ShowMainWindow();

                            message = Application.Current.TryFindResource("MeetingTips_NeedReLoginToStartMeeting").ToString();
                            ShowSDKStyleMessageBox(message, 10);
                            return false;
                        }
                    }
                }

                // 布局会议界面
                PrepareStartMeeting(ProtocolData.ConfNo);

                // A start link without a name uses the logged-in user's NickName.
                if (string.IsNullOrEmpty(username))
                {
                    username = NickName;
                }

                // StartMeeting returns false when another start is in progress or the SDK refused;
                // ReleaseMeeting then restores the buttons.
                bool started = StartMeeting(userId, username, token, meetingNo, cuid, zak);
                if (!started)
                {
                    // 失败后回退一些工作
                    ReleaseMeeting();
                }
                return started;
            }
            catch (RalbeVikNetworkException)
            {
                ShowSDKStyleMessageBox(Application.Current.TryFindResource("common_connectionFailed").ToString(), 10);

                return false;
            }
            catch (RalbeVikSDKException ex)
            {
                // An SDK exception here only shows a notice; HandleAppProtocol calls
                // ReleaseMeeting after the false return.
                ShowSDKStyleMessageBox(Application.Current.TryFindResource("StartMeetingErrorPrompt").ToString() + " " + ex.Message, 10);

                return false;
            }
        }

        /// <summary>
        /// Builds a fresh ProxyModel snapshot from settings. Later changes to the settings take
        /// effect only after another call.
        /// </summary>
        internal static void LoadProxySettings()
        {
            ProxyModel.Instance = new ProxyModel()
            {
                ProxySettingType = Settings.Default.ProxySettingType,
                ProxyPassword = Settings.Default.ProxyPassword,
                ProxyAddress = Settings.Default.ProxyUrl,
                ProxyPort = Settings.Default.ProxyPort,
                ProxyUserName = Settings.Default.ProxyUserName
            };
        }

        /// <summary>
        /// Creates both loading windows on the calling thread, then runs that thread's dispatcher
        /// loop, which blocks until the dispatcher shuts down. The windows can only be used through
        /// that dispatcher.
        /// </summary>
        private void ThreadStartingPoint()
        {
            loadingWindow = new LoadingWindow();
            loginLoadingWindow = new LoginLoadingWindow();
            Dispatcher.Run();
        }
        #endregion

        #region Exception handling
        /// <summary>
        /// Called when a faulted task whose exception was never read is finalized. Only a
        /// RalbeVikException as the inner exception is shown to the user, on the UI thread. Every
        /// case is logged and marked observed, so the runtime's unobserved-exception policy does
        /// not apply.
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            logger.Error("TaskScheduler_UnobservedTaskException called");
            logger.Error(e);

            if (e.Exception.InnerException is RalbeVikException)
            {
                Dispatcher.BeginInvoke(new Action<RalbeVikException>((ex) =>
                {
                    HandleException(ex, Application.Current.MainWindow);
                }), e.Exception.InnerException as RalbeVikException);
            }

            e.SetObserved();
        }

        /// <summary>
        /// Shows the error in the current main window and sets Handled, so the exception does not
        /// end the application. Errors raised while handling it are only logged.
        /// </summary>
        private void App_OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                if (e != null)
                {
                    logger.Error(e.Exception);
                    HandleException(e.Exception, MainWindow);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Treats an exception message as a resource key. A matching resource gives the localized
        /// text; otherwise the key itself is returned, so message "X" with no resource "X" displays
        /// "X".
        /// </summary>
        private string GetErrorMessage(string messageKey)
        {
            object resource = TryFindResource(messageKey);
            if (resource != null)
            {
                return resource.ToString();
            }

            return messageKey;
        }

        /// <summary>
        /// Maps an exception to a user message and shows it in the given window. Three specific SDK
        /// message codes get their own texts, and any other SDK message is appended to a generic
        /// prefix. Business and UI exceptions use their message as a resource key, and network
        /// errors also carry the message as detail. Other exceptions get the generic failure text.
        /// Nothing is shown without an application or main window, or when handler is neither
        /// LoginWindow nor MainWindow.
        /// </summary>
        private void HandleException(Exception exception, Window handler)
        {
            string message = null;
            string detail = string.Empty;

            if (exception == null)
            {
                return;
            }

            if (exception is RalbeVikException)
            {
                if (exception is RalbeVikSDKException)
                {
                    if (exception.Message == "8")
                    {
                        message = TryFindResource("SDKNotAuthenticate").ToString();
                    }
                    else if (exception.Message == "28")
                    {
                        message = TryFindResource("VideoSdkError_MeetingTimeNotUp").ToString();
                    }
                    else if (exception.Message == "29")
                    {
                        message = TryFindResource("VideoSdkError_MeetingTimeOver").ToString();
                    }
                    else
                    {
                        message = TryFindResource("FailedToCallSDK").ToString() + exception.Message;
                    }
                }
                else if (exception is RalbeVikSerivceBizException)
                {
                    message = GetErrorMessage(exception.Message);
                }
                else if (exception is RalbeVikUIException)
                {
                    message = GetErrorMessage(exception.Message);
                }
                else if (exception is RalbeVikUIBizException)
                {
                    message = GetErrorMessage(exception.Message);
                }
                else if (exception is RalbeVikNetworkException)
                {
                    message = FindResource("common_connectionFailed").ToString();
                    detail = exception.Message;
                }
                else if (exception is RalbeVikInternalServerException)
                {
                    message = TryFindResource("common_InternalServerError").ToString();
                }
                else
                {
                    message = FindResource("common_failed").ToString();
                }
            }
            else
            {
                message = FindResource("common_failed").ToString();
            }

            if (Application.Current == null)
            {
                return;
            }

            if (Application.Current.MainWindow == null)
            {
                return;
            }

            // The main window is activated even when handler is some other window.
            Application.Current.MainWindow.Activate();

            if (handler is LoginWindow)
            {
                (handler as LoginWindow).HideBusyCursor();
                (handler as LoginWindow).ShowMessageBox(message, detail);
            }
            else if (handler is MainWindow)
            {
                (handler as MainWindow).HideLoadingBox();
                (handler as MainWindow).ShowMessageBox(message, detail);
            }
        }

        /// <summary>
        /// Raised for exceptions on non-UI threads. The message is posted to the UI thread and the
        /// exception logged. The runtime usually still terminates the process after this event, so
        /// the posted message may never appear.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception exception = e.ExceptionObject as Exception;
                if (exception != null)
                {
                    Dispatcher.BeginInvoke(new Action<Exception>((ex) =>
                    {
                        HandleException(ex, MainWindow);
                    }), exception);
                }

                logger.Error(exception);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        #endregion

        #region Image functions
        /// <summary>
        /// Downloads the avatar synchronously into UserAvatarBytes. A blank address or a failed
        /// download leaves it null. CreateAvatarImage must be called afterwards to turn the bytes
        /// into HeadPicutureBitmapImage.
        /// </summary>
        public static void RefreshHeadPicture(string address)
        {
            try
            {
                if (!string.IsNullOrEmpty(address) && !string.IsNullOrWhiteSpace(address))
                {
                    UserAvatarBytes = RalbeVikWebClient.DownloadData(address);
                }
                else
                {
                    UserAvatarBytes = null;
                }
            }
            catch (Exception ex)
            {
                UserAvatarBytes = null;
                logger.Error(ex, "error in RefreshHeadPicture");
            }
        }

        /// <summary>
        /// Decodes UserAvatarBytes into HeadPicutureBitmapImage, or sets it to null when there are
        /// no bytes. OnLoad caching reads the whole stream during EndInit, which lets the stream be
        /// disposed at the end of the using block. The stored value is an unfrozen clone, so
        /// freezing the original afterwards does not affect it. Bytes that are not a valid image
        /// make EndInit throw to the caller.
        /// </summary>
        public static void CreateAvatarImage()
        {
            if (UserAvatarBytes != null)
            {
                using (MemoryStream ms = new MemoryStream(UserAvatarBytes))
                {
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = ms;
                    bitmapImage.EndInit();

                    HeadPicutureBitmapImage = bitmapImage.Clone();
                    bitmapImage.Freeze();
                }
            }
            else
            {
                HeadPicutureBitmapImage = null;
            }
        }

        #endregion

        #region App Exit
        /// <summary>
        /// Exit event handler: writes a debug string and removes the tray icon. OnExit also removes
        /// it, and whichever call runs second finds the field already null.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            NativeMethods.OutputDebugStringW("Application_Exit");
            RemoveTrayIcon();
        }

        #endregion

        #region Update functions
        /// <summary>
        /// 检查是否需要更新
        /// </summary>
        /// <returns></returns>
        public static bool NeedCheckUpdate()
        {
            // 是否在两周内检查过更新
            bool needCheckUpdate = true;
            // Returns false only when "no prompt for two weeks" is set and the stored last-check
            // date, in yyyy-MM-dd form, is less than 14 days old. A check 10 days ago gives false;
            // one 14 days ago gives true. An empty date gives true, and a date in another format
            // makes ParseExact throw.
            bool noPrompt = Settings.Default.NoPromptInTwoWeeks;
            if (noPrompt)
            {
                string lastCheckUpdateTime = Settings.Default.LastCheckUpdateTime;
                if (!string.IsNullOrEmpty(lastCheckUpdateTime))
                {
                    DateTime lastTime = DateTime.ParseExact(lastCheckUpdateTime,
                                                            "yyyy-MM-dd",
                                                            System.Globalization.CultureInfo.CurrentCulture);
                    if ((DateTime.Now - lastTime).TotalDays < 14)
                    {
                        needCheckUpdate = false;
                    }
                }
            }

            return needCheckUpdate;
        }

        #endregion

        #region Confirm times

        /// <summary>
        /// 会议时间即将到达提示
        /// </summary>
        private static MeetingTimeIsRunningOutPromptWindow meetingTimeIsRunningOutPrompt = null;
        /// <summary>
        /// Timer that shows the running-out prompt ahead of the end of a concurrent-mode meeting;
        /// null when none is scheduled.
        /// </summary>
        private static DispatcherTimer DisplayMeetingTimeIsRunningOutPromptWindowTimer = null;

        /// <summary>
        /// The same lead time in minutes and in seconds; the two must stay equal, since 15 × 60 =
        /// 900.
        /// </summary>
        private const int kPromptInAdvanceInterval_m = 15;
        private const int kPromptInAdvanceInterval_s = 900;

        /// <summary>
        /// The prompt window is created once and reused. leftMinutes fills the resource template
        /// and defaults to the full 15-minute lead time.
        /// </summary>
        private static void DisplayMeetingTimeIsRunningOutPromptWindow(int leftMinutes = kPromptInAdvanceInterval_m)
        {
            // 会议时间即将到达提示
            if (meetingTimeIsRunningOutPrompt == null)
            {
                meetingTimeIsRunningOutPrompt = new MeetingTimeIsRunningOutPromptWindow();
            }

            string messagePrompt = Application.Current.TryFindResource("MeetingTimeIsRunningOutPromptWindow_Prompt").ToString();
            string message = string.Format(CultureInfo.InvariantCulture, messagePrompt, leftMinutes);
            meetingTimeIsRunningOutPrompt.SetMessage(message);

            meetingTimeIsRunningOutPrompt.Show();
        }

        private static void HideMeetingTimeIsRunningOutPromptWindow()
        {
            if (meetingTimeIsRunningOutPrompt != null)
            {
                meetingTimeIsRunningOutPrompt.Hide();
            }
        }

        /// <summary>
        /// Asks the server how many seconds the meeting has left. Under 900 seconds the prompt
        /// shows at once with whole minutes: 530 seconds shows 8. Otherwise a timer is armed for
        /// the remainder minus 900, so 3600 seconds fires after 2700 seconds and shows 15. Negative
        /// values count as 0, and any earlier timer is stopped first. A failed request shows a
        /// notice and schedules nothing.
        /// </summary>
        public static void PrepareConcurrentMeetingPrompt()
        {
            int secondsToEnd = 0;
            if (!RalbeVikWebAPI.GetConcurrentMeetingLeftTime(CurrentMeetingNumber, out secondsToEnd))
            {
                logger.Error("failed to get meeting left time.");
                ShowSDKStyleMessageBox(Application.Current.TryFindResource("GetConcurrentMeetingLeftTimeErrorPrompt").ToString(), 10);
                return;
            }

            secondsToEnd = secondsToEnd < 0 ? 0 : secondsToEnd;

            if (secondsToEnd < kPromptInAdvanceInterval_s)
            {
                DisplayMeetingTimeIsRunningOutPromptWindow(secondsToEnd / 60);
                return;
            }

            if (DisplayMeetingTimeIsRunningOutPromptWindowTimer != null)
            {
                DisplayMeetingTimeIsRunningOutPromptWindowTimer.Stop();
                DisplayMeetingTimeIsRunningOutPromptWindowTimer = null;
            }

            DisplayMeetingTimeIsRunningOutPromptWindowTimer = new DispatcherTimer();
            DisplayMeetingTimeIsRunningOutPromptWindowTimer.Interval = TimeSpan.FromSeconds(secondsToEnd - kPromptInAdvanceInterval_s);
            DisplayMeetingTimeIsRunningOutPromptWindowTimer.Tick += DisplayMeetingTimeIsRunningOutPromptWindowTimer_Tick;
            DisplayMeetingTimeIsRunningOutPromptWindowTimer.Start();
        }

        /// <summary>
        /// One-shot: stops its own timer before showing the prompt.
        /// </summary>
        private static void DisplayMeetingTimeIsRunningOutPromptWindowTimer_Tick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            DisplayMeetingTimeIsRunningOutPromptWindow();
        }

        /// <summary>
        /// Stops any scheduled prompt and hides a prompt already on screen. Called when the meeting
        /// ends or the host role is lost.
        /// </summary>
        public static void StopConcurrentMeetingPrompt()
        {
            if (DisplayMeetingTimeIsRunningOutPromptWindowTimer != null)
            {
                DisplayMeetingTimeIsRunningOutPromptWindowTimer.Stop();
                DisplayMeetingTimeIsRunningOutPromptWindowTimer = null;
            }

            HideMeetingTimeIsRunningOutPromptWindow();
        }
        #endregion

        #region Login
        /// <summary>
        /// 视频SDK正以账号登录，尚无结果
        /// </summary>
        private static bool VideoSdkAccountLoginPending = false;

        /// <summary>
        /// 账号登录成功（SetUpUserInfo）后：以该账号登录视频SDK（SDK认证成功后）和IM；已登录其他账号时先登出
        /// </summary>
        internal static void LogInVideoSdkAndIM()
        {
            // A logged-in SDK session is logged out first. VideoSdkLogoutHandlerForAccountLogin
            // then logs in the new account when the logout event arrives.
            if (VideoSdkLoginStatus == SafeNativeMethods.SDK_LN_Logined)
            {
                VideoSdkLogoutDelegate = VideoSdkLogoutHandlerForAccountLogin;
                SafeNativeMethods.LogOut();
            }
            else
            {
                LogInVideoSdk();
            }

            // Same pattern for IM: an active session is logged out, and
            // IMLogoutHandlerForAccountLogin logs in again under the current IM account.
            if (IMLoginSuccess)
            {
                NIM.ClientAPI.Logout(NIM.NIMLogoutType.kNIMLogoutChangeAccout, IMLogoutHandlerForAccountLogin);
            }
            else
            {
                LogInIM();
            }
        }

        private static void LogInVideoSdk()
        {
            // Logs the SDK in with the stored SDK account and does nothing when no account name is
            // stored. The pending flag is set first, so HandleAppProtocolAfterLogin waits for the
            // result. Without successful authentication, the login waits for the next successful
            // authentication result instead.
            if (string.IsNullOrEmpty(ZoomAccountName))
            {
                return;
            }

            VideoSdkAccountLoginPending = true;
            if (SDKAuthResult == SafeNativeMethods.SDKAUTHRESULT_SUCCESS)
            {
                int ret = SafeNativeMethods.LogIn(ZoomAccountName, ZoomAccountPswd);
                // A synchronous failure produces no callback. The flag is therefore cleared here,
                // and the waiting delegate is called with the unchanged status, so a queued
                // protocol request can go ahead.
                if (ret != SafeNativeMethods.SUCCESS)
                {
                    logger.Error("failed to log in to the video sdk, error = " + ret.ToString(CultureInfo.InvariantCulture));
                    // 不会有登录结果回调
                    VideoSdkAccountLoginPending = false;
                    VideoSdkLoginResultDelegate?.Invoke(VideoSdkLoginStatus);
                }
            }
            else
            {
                // Removing before adding keeps at most one copy of the handler in the chain,
                // however often this runs.
                VideoSdkAuthResultHandler -= VideoSdkAuthResultHandlerForAccountLogin;
                VideoSdkAuthResultHandler += VideoSdkAuthResultHandlerForAccountLogin;
            }
        }

        /// <summary>
        /// Waits for a successful result only; failures leave it subscribed for a later success. It
        /// unsubscribes before calling LogInVideoSdk, which then finds authentication done and logs
        /// in.
        /// </summary>
        static private void VideoSdkAuthResultHandlerForAccountLogin(int result)
        {
            if (result == SafeNativeMethods.SDKAUTHRESULT_SUCCESS)
            {
                VideoSdkAuthResultHandler -= VideoSdkAuthResultHandlerForAccountLogin;
                LogInVideoSdk();
            }
        }

        /// <summary>
        /// 登录后处理启动时收到的链接；账号要登录视频SDK时，等SDK登录结果后再处理（水印会议要求SDK登录态）
        /// </summary>
        internal static void HandleAppProtocolAfterLogin()
        {
            // With no SDK login pending, the request goes through the authentication check at
            // once. Otherwise it waits for the login result through
            // LoginResultHandlerForAppProtocol.
            NeedHandleAppProtocolAfterLogin = false;
            if (!VideoSdkAccountLoginPending)
            {
                HandleAppProtocolWhenAuthSuccess();
            }
            else
            {
                VideoSdkLoginResultDelegate = LoginResultHandlerForAppProtocol;
            }
        }

        /// <summary>
        /// One-shot: it clears itself and handles the request whatever the login status, so a
        /// failed SDK login does not block the request.
        /// </summary>
        static private void LoginResultHandlerForAppProtocol(int loginStatus)
        {
            VideoSdkLoginResultDelegate = null;
            HandleAppProtocolWhenAuthSuccess();
        }

        /// <summary>
        /// Runs after the old account's logout event, then logs in the current account.
        /// </summary>
        static private void VideoSdkLogoutHandlerForAccountLogin()
        {
            VideoSdkLogoutDelegate = null;
            LogInVideoSdk();
        }

        /// <summary>
        /// Logs in only when IM is supported for this account; the result arrives in
        /// HandleIMLoginResult.
        /// </summary>
        private static void LogInIM()
        {
            if (SupportIM)
            {
                NIM.ClientAPI.Login(IMAppKey, IMAccount, IMToken, IMLoginResultHandler);
            }
        }

        /// <summary>
        /// Only success changes state. It sets IMLoginSuccess, which later account switches check,
        /// and syncs the IM server time; failures are only logged.
        /// </summary>
        static private void HandleIMLoginResult(NIMLoginResult result)
        {
            logger.Info("IM login: result = " + result.Code.ToString());
            if (result.Code == ResponseCode.kNIMResSuccess)
            {
                IMLoginSuccess = true;
                MeetingCallBusiness.UpdateIMServerTime();
            }
        }

        /// <summary>
        /// Held in static fields for as long as the app runs, like the SDK delegates.
        /// </summary>
        static NIM.ClientAPI.LoginResultDelegate IMLoginResultHandler = HandleIMLoginResult;
        /// <summary>
        /// After the previous IM account has logged out, the flag is cleared and the current IM
        /// account logs in.
        /// </summary>
        static NIM.ClientAPI.LogoutResultDelegate IMLogoutHandlerForAccountLogin = (result) =>
        {
            IMLoginSuccess = false;
            LogInIM();
        };
        #endregion

        #region Logout
        /// <summary>
        /// Logs out of the app, the SDK and IM. AutoLogin is saved as false, any queued
        /// account-login handler is removed and the pending flag is cleared. Identity fields are
        /// emptied, while the SDK account fields are emptied only when an SDK session was logged
        /// in. IM logout is requested in every case.
        /// </summary>
        internal static void LogOut()
        {
            // 登出后登录窗口不再自动登录，以便切换账号
            Settings.Default.AutoLogin = false;
            Settings.Default.Save();
            VideoSdkAuthResultHandler -= VideoSdkAuthResultHandlerForAccountLogin;
            VideoSdkAccountLoginPending = false;

            UserName = string.Empty;
            Password = string.Empty;
            MyDepartmentId = string.Empty;
            UserEmail = string.Empty;
            NickName = string.Empty;
            IMAccount = string.Empty;
            IMToken = string.Empty;

            if (VideoSdkLoginStatus == SafeNativeMethods.SDK_LN_Logined)
            {
                logger.Debug("logout");
                SafeNativeMethods.LogOut();

                ZoomAccountName = string.Empty;
                ZoomAccountPswd = string.Empty;
            }

            NIM.ClientAPI.Logout(NIM.NIMLogoutType.kNIMLogoutChangeAccout, MeetingCallBusiness.IMLogoutResultHandler);
        }

        /// <summary>
        /// Returns an empty string for the not-authenticated and success results. Three common
        /// errors have their own texts; for any other code, its digits are appended to a generic
        /// text.
        /// </summary>
        internal static string GetAuthErrorMessage(int authError)
        {
            string message = string.Empty;

            if (authError == SafeNativeMethods.SDKAUTHRESULT_UNAUTHENTICATED || authError == SafeNativeMethods.SDKAUTHRESULT_SUCCESS)
            {
                return string.Empty;
            }

            if (authError == SafeNativeMethods.SDKAUTHRESULT_NETWORK_ERROR)
            {
                message = Application.Current.TryFindResource("SdkAuthFailed_NetworkError").ToString();
            }
            else if (authError == SafeNativeMethods.SDKAUTHRESULT_HTTPRESP_ERROR)
            {
                message = Application.Current.TryFindResource("SdkAuthFailed_HttpResponseError").ToString();
            }
            else if (authError == SafeNativeMethods.SDKAUTHRESULT_WEBAPI_ERROR)
            {
                message = Application.Current.TryFindResource("SdkAuthFailed_WebApiError").ToString();
            }
            else
            {
                string strAuthError = authError.ToString(CultureInfo.InvariantCulture);
                message = Application.Current.TryFindResource("SdkAuthFailed_OtherError").ToString() + strAuthError;
            }

            return message;
        }

        /// <summary>
        /// Shows the authentication error in a new SDK-style window with a fixed title and the
        /// given auto-close time. A code with no message gives an empty body.
        /// </summary>
        internal static void ShowAuthErrorMessage(int authError, int secondsToClose)
        {
            string title = Application.Current.TryFindResource("SdkAuthFailed_Title").ToString();
            string message = GetAuthErrorMessage(authError);

            SDKStyleMessageWindow window = new SDKStyleMessageWindow
            {
                Title = title,
                Message = message,
                SecondsToClose = secondsToClose
            };

            window.Show();
        }
        #endregion

        /// <summary>
        /// Used after joining only to share the screen. When sharing is not possible, the user is
        /// told whether the host disabled it or someone else is sharing, and the meeting is left.
        /// Otherwise the SDK's share picker opens. If it cannot, the error code is shown for 6
        /// seconds and the user stays in the meeting.
        /// </summary>
        private void CheckAndShowShareSelectWindow()
        {
            bool canShare = false;
            SafeNativeMethods.CheckCanShare(ref canShare);

            if (!canShare)
            {
                bool isShareDisabled = false;
                SafeNativeMethods.IsShareDisabled(ref isShareDisabled);

                if (isShareDisabled)
                {
                    ShowSDKStyleMessageBox(TryFindResource("CannotShareAsHostDisabled").ToString(), 10);
                }
                else
                {
                    ShowSDKStyleMessageBox(TryFindResource("CannotShareAsOtherIsSharing").ToString(), 10);
                }

                // 退出会议
                SafeNativeMethods.LeaveMeeting(LeaveCommand.LeaveMeeting);
            }
            else
            {
                int result = SafeNativeMethods.ShowShareContentSelectWindow();
                if (result != (int)ShareSelectResult.SUCCESS)
                {
                    string msg = string.Format(CultureInfo.InvariantCulture, "failed to show share select window, error = {0}", result);
                    logger.Error(msg);

                    string tmplate = TryFindResource("ShowShareSelectWindowErrorTemplate").ToString();
                    ShowSDKStyleMessageBox(string.Format(CultureInfo.InvariantCulture, tmplate, result), 6);
                }
            }
        }
    }
}

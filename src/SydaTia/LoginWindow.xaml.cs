/*
 * Runs the start window. It registers itself and its buttons with App, restores the remembered
 * account, and either logs in automatically or waits for input. A login calls LoginService.Login,
 * stores the user with SetUpUserInfo, and enforces any required phone binding or password change,
 * logging out if one is refused. It then offers an update, logs in to the video SDK and IM, makes
 * a new MainWindow the app's main window and closes itself. The join panel instead sends a meeting
 * number and display name to App.JoinMeeting without an account. Messages appear in an in-window
 * overlay, not in a system dialog.
 */
using SydaTia.Models.Request;
using SydaTia.Models.Response;
using SydaTia.Properties;
using SydaTia.Service;
using System.Windows;
using System.Windows.Input;

namespace SydaTia
{
    /// <summary>
    /// Start window: password login (or automatic login with the remembered account), then the main window;
    /// or joining a meeting without logging in
    /// </summary>
    public partial class LoginWindow : Window
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        #region Constructors

        public LoginWindow()
        {
            InitializeComponent();

            // 登录前（包括登出后新开的登录窗口），App 以登录窗口为主窗口
            Application.Current.MainWindow = this;
            // App holds these references while the login window exists; EnterMainWindow sets them
            // back to null before closing.
            App.LoginWindow = this;
            App.LoginBtnInLoginWindow = btnLogin;
            App.JoinBtnInLoginWindow = btnJoin;
            App.ReturnLoginBtn = btnReturnLogin;
        }

        #endregion

        #region Login

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtLoginName.Text = Settings.Default.StoredUserName;
            // Only whether a hashed password is stored is shown; the password box itself stays
            // empty.
            chkRememberMe.IsChecked = !string.IsNullOrEmpty(Settings.Default.StoredPwd);
            chkAutoLogin.IsChecked = Settings.Default.AutoLogin;

            // Auto-login sends the stored hash directly and keeps both remember-me and auto-login
            // switched on.
            if (App.LoginService.GetAutoLoginStatus())
            {
                Login(Settings.Default.StoredUserName, Settings.Default.StoredPwd, true, true);
            }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            string loginName = txtLoginName.Text.Trim();
            // An empty password box falls back to the stored hash, but only for the stored user
            // name. For example, typing another account with no password yields null and shows the
            // empty-account prompt. A typed password is MD5-hashed before use.
            string hashedPassword = txtPassword.Password.Length > 0 ? BaseTokenDataModel.MD5Hash(txtPassword.Password)
                : (loginName == Settings.Default.StoredUserName ? Settings.Default.StoredPwd : null);

            if (loginName.Length == 0 || string.IsNullOrEmpty(hashedPassword))
            {
                ShowMessageBox(FindResource("login_EmptyAccountPrompt").ToString(), string.Empty);
                return;
            }

            // 同一账号 180 秒内最多尝试 3 次
            if (!new AccountManager().AddAccount(loginName))
            {
                ShowMessageBox(FindResource("login_AccountLocked").ToString(), string.Empty);
                return;
            }

            // IsChecked is a nullable bool, so == true turns null into false.
            Login(loginName, hashedPassword, chkRememberMe.IsChecked == true, chkAutoLogin.IsChecked == true);
        }

        /// <summary>
        /// Logs in again with the account the app has just set up (single sign-on or meeting-number login during start-up)
        /// </summary>
        public void ForceManuallyLogin(bool singleLogin)
        {
            logger.Info("manual login forced, single sign-on: {0}", singleLogin);
            // Switches back to the login panel in case the join panel is showing.
            ShowPanel(true);
            txtLoginName.Text = App.UserName;
            // App.Password already holds the hashed form, the same value passed to
            // BindMobilePhoneNumberWindow as HashedPassword. Remember-me follows whether a hash is
            // stored.
            Login(App.UserName, App.Password, !string.IsNullOrEmpty(Settings.Default.StoredPwd), Settings.Default.AutoLogin);
        }

        /// <summary>
        /// Logs in; on success sets up the user, completes what the site requires (phone binding, new password),
        /// logs in to the video SDK and IM, checks for updates and opens the main window. Exceptions go to App's
        /// handler, which calls HideBusyCursor and ShowMessageBox.
        /// </summary>
        private void Login(string loginName, string hashedPassword, bool rememberMe, bool autoLogin)
        {
            // The login runs synchronously on the UI thread, so the wait cursor and the disabled
            // button last until the service returns.
            Mouse.OverrideCursor = Cursors.Wait;
            btnLogin.IsEnabled = false;

            LoginDataModel loginModel;
            string errorMessage;
            bool success = App.LoginService.Login(loginName, hashedPassword, out loginModel, out errorMessage);
            // Cleared before any message is shown, so the cursor is normal while the user reads
            // it.
            HideBusyCursor();
            if (!success)
            {
                ShowMessageBox(string.IsNullOrEmpty(errorMessage) ? FindResource("common_failed").ToString() : errorMessage, string.Empty);
                return;
            }

            // The server's login name and password are used when present; otherwise the values
            // typed or stored here are kept.
            App.LoginService.SetUpUserInfo(loginModel,
                string.IsNullOrEmpty(loginModel.LoginName) ? loginName : loginModel.LoginName,
                string.IsNullOrEmpty(loginModel.LoginPass) ? hashedPassword : loginModel.LoginPass,
                rememberMe, autoLogin);

            // SetUpUserInfo has already run, so a skipped required step must be undone with
            // App.LogOut.
            if (!CompleteRequiredAccountSettings())
            {
                App.LogOut();
                return;
            }

            // the update offer (a modal dialog) comes first: IM calls arriving during it would find no main window
            CheckForUpdate();
            // Runs only after the account checks and the update offer have finished.
            App.LogInVideoSdkAndIM();
            EnterMainWindow();
        }

        /// <summary>
        /// Binds a mobile phone number when the site requires one, and changes the initial password;
        /// false when a required one was not done
        /// </summary>
        private bool CompleteRequiredAccountSettings()
        {
            // The binding window opens only when the site requires a phone number and the user has
            // none. On success, App records the bound number.
            if (App.SiteNeedBindMobilePhoneNumber && !App.UserHasBoundMobilePhoneNumber)
            {
                var bindWindow = new BindMobilePhoneNumberWindow
                {
                    LoginName = App.UserName,
                    HashedPassword = App.Password,
                    IsFirstBind = true
                };
                bindWindow.ShowDialog();
                if (!bindWindow.BindSuccess)
                {
                    ShowMessageBox(FindResource("login_BindPhoneRequired").ToString(), string.Empty);
                    return false;
                }
                App.UserHasBoundMobilePhoneNumber = true;
                App.MobilePhoneNumber = bindWindow.MobilePhoneNumber;
            }

            // Either flag opens the dialog, but cancelling fails the login only under
            // ForceModifyPswd. For example, PasswordNotChanged true, ForceModifyPswd false and
            // Cancel falls through and returns true.
            if (App.ForceModifyPswd || App.PasswordNotChanged)
            {
                var changePasswordWindow = new ChangePasswordWindow();
                changePasswordWindow.PromptTextBlock.Text = FindResource("login_ChangeInitialPasswordPrompt").ToString();
                changePasswordWindow.PromptTextBlock.Visibility = Visibility.Visible;
                // ShowDialog returns true only when ChangePasswordWindow set DialogResult after a
                // successful change.
                if (changePasswordWindow.ShowDialog() == true)
                {
                    App.ForceModifyPswd = false;
                    App.PasswordNotChanged = false;
                }
                else if (App.ForceModifyPswd)
                {
                    ShowMessageBox(FindResource("login_PasswordChangeRequired").ToString(), string.Empty);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Once per run (unless "no prompt in two weeks"): offers a newer version
        /// </summary>
        private void CheckForUpdate()
        {
            App app = Application.Current as App;
            // AutoUpdaterPrompted lives on the App instance, so a later login in the same run,
            // such as after a logout, skips the check.
            if (app.AutoUpdaterPrompted || !App.NeedCheckUpdate())
            {
                return;
            }
            // Set before the request, so a failed check is not retried during this run either.
            app.AutoUpdaterPrompted = true;

            CheckingVerstionResult newestVersion = null;
            try
            {
                // Only RalbeVikException is caught; any other exception reaches App's handler.
                newestVersion = App.AppService.GetNewestVersionInformation();
            }
            catch (RalbeVikException ex)
            {
                // the login goes on without the update check
                logger.Error(ex, "failed to check for updates");
            }

            // When the result is null, no upgrade window is shown.
            if (newestVersion != null)
            {
                new UpgradePopupWindow(newestVersion).ShowDialog();
            }
        }

        private void EnterMainWindow()
        {
            var mainWindow = new MainWindow();
            // The main window is switched before this window closes, so App's main window never
            // points at the closed login window.
            Application.Current.MainWindow = mainWindow;
            mainWindow.Show();

            App.LoginWindow = null;
            App.LoginBtnInLoginWindow = null;
            App.JoinBtnInLoginWindow = null;
            App.ReturnLoginBtn = null;
            this.Close();

            // A protocol link that arrived before login is handled only now, once the main window
            // exists.
            if (App.NeedHandleAppProtocolAfterLogin)
            {
                App.HandleAppProtocolAfterLogin();
            }
        }

        #endregion

        #region Join without login

        /// <summary>
        /// Shows the join form (also for a /launch link)
        /// </summary>
        public void ShowJoinPanel()
        {
            ShowPanel(false);
        }

        private void ShowJoinPanel_Click(object sender, RoutedEventArgs e)
        {
            ShowPanel(false);
        }

        /// <summary>
        /// Every web call, the login included, goes through the proxy: a user who needs one sets it before logging in
        /// </summary>
        private void ProxySettings_Click(object sender, RoutedEventArgs e)
        {
            new ProxySettingsWindow { Owner = this }.ShowDialog();
        }

        private void btnReturnLogin_Click(object sender, RoutedEventArgs e)
        {
            ShowPanel(true);
        }

        /// <summary>
        /// Switches the visible panel and, through IsDefault, which button the Enter key activates.
        /// </summary>
        private void ShowPanel(bool login)
        {
            loginPanel.Visibility = login ? Visibility.Visible : Visibility.Collapsed;
            joinPanel.Visibility = login ? Visibility.Collapsed : Visibility.Visible;
            btnLogin.IsDefault = login;
            btnJoin.IsDefault = !login;

            if (!login)
            {
                // The meeting-number history is reloaded each time the join panel opens.
                cmbMeetingID.ItemsSource = App.ConferenceService.GetHistoryConferenceIDs("");
                // A name the user has already typed is kept; only an empty box takes the saved
                // name.
                if (string.IsNullOrEmpty(txtJoinName.Text))
                {
                    txtJoinName.Text = Settings.Default.JoinMeetingName;
                }
            }
        }

        private void btnJoin_Click(object sender, RoutedEventArgs e)
        {
            // 支持拷贝粘贴会议号
            string meetingNumber = cmbMeetingID.Text.Trim().Replace(" ", string.Empty).Replace("-", string.Empty);
            string name = txtJoinName.Text.Trim();
            // The check runs after spaces and dashes are removed, so "123 456-789" becomes
            // "123456789" and " - " counts as empty.
            if (meetingNumber.Length == 0 || name.Length == 0)
            {
                ShowMessageBox(FindResource("login_meetingIDPrompt").ToString(), string.Empty);
                return;
            }

            // 未登录时入会的名称（链接入会未带名称时也用它）
            Settings.Default.JoinMeetingName = name;
            // Saved before joining, so the name is kept even when the join fails.
            Settings.Default.Save();

            // The finally block restores the cursor whether JoinMeeting returns or throws.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                App.JoinMeeting(name, meetingNumber, null, null, null, null,
                    chkTurnOffAudio.IsChecked == true, chkTurnOffVideo.IsChecked == true);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            // Reloaded after the join, since the join may have changed the stored history.
            cmbMeetingID.ItemsSource = App.ConferenceService.GetHistoryConferenceIDs("");
        }

        #endregion

        #region Busy cursor and message

        public void HideBusyCursor()
        {
            Mouse.OverrideCursor = null;
            btnLogin.IsEnabled = true;
        }

        /// <summary>
        /// Shows the in-window overlay; the detail line may be empty.
        /// </summary>
        public void ShowMessageBox(string message, string detail)
        {
            msgContent.Text = message;
            msgDescription.Text = detail;
            messageBoxContainer.Visibility = Visibility.Visible;
        }

        private void MsgOkBtn_Click(object sender, RoutedEventArgs e)
        {
            messageBoxContainer.Visibility = Visibility.Collapsed;
        }

        #endregion
    }
}

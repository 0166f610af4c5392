using SydaTia.Models.Request;
using SydaTia.Models.Response;
using SydaTia.Properties;
using System.Windows;
using System.Windows.Input;

namespace SydaTia
{
    /// <summary>
    /// Start window: password login (or automatic login with the remembered account), then the main window
    /// </summary>
    public partial class LoginWindow : Window
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        #region Constructors

        public LoginWindow()
        {
            InitializeComponent();

            App.LoginWindow = this;
            App.LoginBtnInLoginWindow = btnLogin;
        }

        #endregion

        #region Login

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtLoginName.Text = Settings.Default.StoredUserName;
            chkRememberMe.IsChecked = !string.IsNullOrEmpty(Settings.Default.StoredPwd);
            chkAutoLogin.IsChecked = Settings.Default.AutoLogin;

            if (App.LoginService.GetAutoLoginStatus())
            {
                Login(Settings.Default.StoredUserName, Settings.Default.StoredPwd, true, true);
            }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            string loginName = txtLoginName.Text.Trim();
            string hashedPassword = txtPassword.Password.Length > 0 ? BaseTokenDataModel.MD5Hash(txtPassword.Password)
                : (loginName == Settings.Default.StoredUserName ? Settings.Default.StoredPwd : null);

            if (loginName.Length == 0 || string.IsNullOrEmpty(hashedPassword))
            {
                ShowMessageBox("Please enter the account and password.", string.Empty);
                return;
            }

            Login(loginName, hashedPassword, chkRememberMe.IsChecked == true, chkAutoLogin.IsChecked == true);
        }

        /// <summary>
        /// Logs in again with the account the app has just set up (single sign-on or meeting-number login during start-up)
        /// </summary>
        public void ForceManuallyLogin(bool singleLogin)
        {
            logger.Info("manual login forced, single sign-on: {0}", singleLogin);
            txtLoginName.Text = App.UserName;
            Login(App.UserName, App.Password, !string.IsNullOrEmpty(Settings.Default.StoredPwd), Settings.Default.AutoLogin);
        }

        /// <summary>
        /// Logs in; on success sets up the user and opens the main window. Exceptions go to App's handler,
        /// which calls HideBusyCursor and ShowMessageBox.
        /// </summary>
        private void Login(string loginName, string hashedPassword, bool rememberMe, bool autoLogin)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            btnLogin.IsEnabled = false;

            LoginDataModel loginModel;
            string errorMessage;
            bool success = App.LoginService.Login(loginName, hashedPassword, out loginModel, out errorMessage);
            HideBusyCursor();
            if (!success)
            {
                ShowMessageBox(string.IsNullOrEmpty(errorMessage) ? FindResource("common_failed").ToString() : errorMessage, string.Empty);
                return;
            }

            App.LoginService.SetUpUserInfo(loginModel,
                string.IsNullOrEmpty(loginModel.LoginName) ? loginName : loginModel.LoginName,
                string.IsNullOrEmpty(loginModel.LoginPass) ? hashedPassword : loginModel.LoginPass,
                rememberMe, autoLogin);

            EnterMainWindow();
        }

        private void EnterMainWindow()
        {
            var mainWindow = new MainWindow();
            Application.Current.MainWindow = mainWindow;
            mainWindow.Show();

            App.LoginWindow = null;
            App.LoginBtnInLoginWindow = null;
            this.Close();

            if (App.NeedHandleAppProtocolAfterLogin)
            {
                App.NeedHandleAppProtocolAfterLogin = false;
                App.HandleAppProtocolWhenAuthSuccess();
            }
        }

        #endregion

        #region Busy cursor and message

        public void HideBusyCursor()
        {
            Mouse.OverrideCursor = null;
            btnLogin.IsEnabled = true;
        }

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

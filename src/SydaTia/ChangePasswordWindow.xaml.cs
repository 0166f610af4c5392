/*
 * A password change dialog. The click handler checks the three password boxes locally, calls
 * AccountService.ChangePassword, and sets DialogResult only on success. Every failure writes a
 * localized prompt into ErrorTextBlock and leaves the dialog open for another try.
 */
using SydaTia.Service;
using System.Windows;

namespace SydaTia
{
    /// <summary>
    /// 修改密码：旧密码、新密码、确认新密码 -> AccountService.ChangePassword；修改成功时 DialogResult 为 true
    /// </summary>
    public partial class ChangePasswordWindow : Window
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public ChangePasswordWindow()
        {
            InitializeComponent();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            string oldPassword = OldPasswordBox.Password;
            string newPassword = NewPasswordBox.Password;
            // An empty confirmation box is not checked here; it fails the mismatch test below
            // unless the new password is also empty.
            if (oldPassword.Length == 0 || newPassword.Length == 0)
            {
                ErrorTextBlock.Text = TryFindResource("ChangePasswordWindow_EmptyPrompt") as string;
                return;
            }
            if (newPassword != ConfirmPasswordBox.Password)
            {
                ErrorTextBlock.Text = TryFindResource("ChangePasswordWindow_MismatchPrompt") as string;
                return;
            }

            bool changed;
            try
            {
                // Only network exceptions are caught here; any other exception from ChangePassword
                // leaves this handler.
                changed = App.AccountService.ChangePassword(oldPassword, newPassword);
            }
            catch (RalbeVikNetworkException ex)
            {
                logger.Error(ex);
                ErrorTextBlock.Text = TryFindResource("common_connectionFailed") as string;
                return;
            }

            // The service answered but reported failure, which gets a prompt separate from a
            // connection failure.
            if (!changed)
            {
                ErrorTextBlock.Text = TryFindResource("ChangePasswordWindow_FailedPrompt") as string;
                return;
            }

            // Setting DialogResult closes the window and makes ShowDialog return true, which
            // LoginWindow checks before clearing its password flags.
            this.DialogResult = true;
        }
    }
}

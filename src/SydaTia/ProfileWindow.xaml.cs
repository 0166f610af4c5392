/*
 * Lets the user change the display name, e-mail and avatar. The constructor fills the text boxes
 * from App, and Window_Loaded shows the owner's current avatar brush. ChangeAvatarBtn_Click only
 * records a chosen file and previews it. OkBtn_Click sends the changes to the server in order:
 * name and e-mail first, then the picture if one was chosen.
 */
using Microsoft.Win32;
using SydaTia.Service;
using SydaTia.ServiceLogic;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SydaTia
{
    /// <summary>
    /// Edits the user's profile: name and e-mail (AccountService.ModifyUserInfo) and the avatar picture
    /// (AccountService.UploadUserLogo, then App's head picture is reloaded); DialogResult is true when saved
    /// </summary>
    public partial class ProfileWindow : Window
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Picture chosen to become the avatar, null when unchanged
        /// </summary>
        private string avatarPath;

        #region Constructors

        public ProfileWindow()
        {
            InitializeComponent();

            nickNameTextBox.Text = App.NickName;
            emailTextBox.Text = App.UserEmail;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The preview is replaced only for a MainWindow owner that has a brush; otherwise the XAML
        /// default stays.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var mainWindow = Owner as MainWindow;
            if (mainWindow != null && mainWindow.PreviewAvatarImageBrush != null)
            {
                avatarPreview.Fill = mainWindow.PreviewAvatarImageBrush;
            }
        }

        private void ChangeAvatarBtn_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = FindResource("ProfileWindow_ImageFilter").ToString() };
            if (dialog.ShowDialog(this) == true)
            {
                // Set only when the dialog is confirmed, so cancelling keeps the previous choice,
                // or null.
                avatarPath = dialog.FileName;
                avatarPreview.Fill = new ImageBrush(new BitmapImage(new Uri(avatarPath))) { Stretch = Stretch.UniformToFill };
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            string nickName = nickNameTextBox.Text.Trim();
            string email = emailTextBox.Text.Trim();
            // After trimming, only an empty name is rejected; an empty e-mail is sent as it is.
            if (nickName.Length == 0)
            {
                errorText.Text = FindResource("ProfileWindow_EmptyNickName").ToString();
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                string statusCode;
                // Name and e-mail are saved before the avatar upload, so if the upload then fails
                // they are already applied on the server and in App while the window stays open.
                if (!AccountService.ModifyUserInfo(nickName, email, out statusCode))
                {
                    logger.Warn("failed to modify the user info, status {0}", statusCode);
                    errorText.Text = FindResource("common_failed").ToString();
                    return;
                }
                App.NickName = nickName;
                App.UserEmail = email;

                if (avatarPath != null)
                {
                    string avatarUrl = App.AccountService.UploadUserLogo(avatarPath);
                    if (string.IsNullOrEmpty(avatarUrl))
                    {
                        errorText.Text = FindResource("common_failed").ToString();
                        return;
                    }
                    // Reloads the head picture from the returned URL and rebuilds the avatar image
                    // so the new picture is shown.
                    App.RefreshHeadPicture(avatarUrl);
                    App.CreateAvatarImage();
                }

                DialogResult = true;
            }
            catch (RalbeVikNetworkException ex)
            {
                logger.Error(ex);
                errorText.Text = FindResource("common_connectionFailed").ToString();
            }
            finally
            {
                // Runs on every exit, including the early returns and the network-error path, so
                // the wait cursor is always cleared.
                Mouse.OverrideCursor = null;
            }
        }

        #endregion
    }
}

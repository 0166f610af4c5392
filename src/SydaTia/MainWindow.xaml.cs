using SydaTia.Controls;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SydaTia
{
    /// <summary>
    /// Main window after login: hosts the meeting controls (each with Tag = this window) and the window-wide
    /// overlays (message, loading, delete confirmation, invitation, disabled operation)
    /// </summary>
    public partial class MainWindow : Window
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        #region Constructors

        public MainWindow()
        {
            InitializeComponent();

            content_MyMeetings.Tag = this;
            content_ScheduleMeeting.Tag = this;
            contactsForInvite.Tag = this;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised after a meeting was cancelled through the delete confirmation
        /// </summary>
        public event Action DelAppointmentFinsihed;

        #endregion

        #region Properties

        public string NickName { get; set; }

        public string LoginName { get; set; }

        public string SiteURL { get; set; }

        /// <summary>
        /// Avatar picture; when null the first letter of the nickname (avatarTextImage) is shown
        /// </summary>
        public ImageBrush avatarImageBrush { get; set; }

        /// <summary>
        /// Avatar picture for the profile preview
        /// </summary>
        public ImageBrush PreviewAvatarImageBrush { get; set; }

        public string avatarTextImage { get; set; }

        /// <summary>
        /// Meeting shown in the invitation box (set before ShowInviteBox)
        /// </summary>
        public string InviteMeetingNumber { get; set; }

        public string InviteMeetingName { get; set; }

        public DateTime InviteMeetingStartTime { get; set; }

        /// <summary>
        /// Duration in minutes
        /// </summary>
        public int InviteMeetingDuration { get; set; }

        public uint InviteVirtualMeetingId { get; set; }

        #endregion

        #region Tabs

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            NickName = App.NickName;
            LoginName = App.UserName;
            SiteURL = App.SiteURL;
            if (App.HeadPicutureBitmapImage != null)
            {
                avatarImageBrush = new ImageBrush(App.HeadPicutureBitmapImage) { Stretch = Stretch.UniformToFill };
                PreviewAvatarImageBrush = avatarImageBrush;
            }
            else if (!string.IsNullOrEmpty(NickName))
            {
                avatarTextImage = NickName.Substring(0, 1).ToUpperInvariant();
            }

            ShowUserInfo();
            SwitchToFirstTab();
        }

        /// <summary>
        /// Shows the user data set from outside (after an account switch) and reloads the shown tab
        /// </summary>
        public void ForceRefresh()
        {
            ShowUserInfo();

            UserControl content = content_ScheduleMeeting.Visibility == Visibility.Visible ? (UserControl)content_ScheduleMeeting : content_MyMeetings;
            ((IControlBase)content).Init();
        }

        private void ShowUserInfo()
        {
            nickNameText.Text = NickName;
            userInfoPanel.ToolTip = string.IsNullOrEmpty(SiteURL) ? LoginName : LoginName + " (" + SiteURL + ")";
            avatarText.Text = avatarTextImage;
            avatarImage.Fill = avatarImageBrush;
            avatarImage.Visibility = avatarImageBrush != null ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Shows "My Meetings", reloading its list
        /// </summary>
        public void SwitchToFirstTab()
        {
            myMeetingsTabBtn.IsChecked = true;
            ShowContent(content_MyMeetings, myMeetingsTabBtn);
        }

        private void TabBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == myMeetingsTabBtn)
            {
                ShowContent(content_MyMeetings, myMeetingsTabBtn);
            }
            else
            {
                ShowContent(content_ScheduleMeeting, scheduleMeetingTabBtn);
            }
        }

        private void ShowContent(UserControl content, RadioButton tabBtn)
        {
            if (content.Visibility == Visibility.Visible || !IsLoaded)
            {
                return;
            }

            content_MyMeetings.Visibility = content == content_MyMeetings ? Visibility.Visible : Visibility.Collapsed;
            content_ScheduleMeeting.Visibility = content == content_ScheduleMeeting ? Visibility.Visible : Visibility.Collapsed;
            titleText.Text = tabBtn.Content.ToString();
            ((IControlBase)content).Init();
        }

        /// <summary>
        /// The hosted controls switch between each other (edit a meeting, back to the list): keep the tab buttons in step
        /// </summary>
        private void Content_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                RadioButton tabBtn = sender == content_MyMeetings ? myMeetingsTabBtn : scheduleMeetingTabBtn;
                tabBtn.IsChecked = true;
                titleText.Text = tabBtn.Content.ToString();
            }
        }

        #endregion

        #region Overlays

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

        public void ShowLoadingBox()
        {
            loadingBoxContainer.Visibility = Visibility.Visible;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void HideLoadingBox()
        {
            loadingBoxContainer.Visibility = Visibility.Collapsed;
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Covers the window while a dialog owned by it is open
        /// </summary>
        public void ShowDisableOperateLayer(bool show)
        {
            disableOperateLayer.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The IM account was logged in elsewhere
        /// </summary>
        public void ShowKickoutMessageBox()
        {
            ShowMessageBox("Your account has signed in on another device.", string.Empty);
        }

        public void ShowDelAppointmentConfirm(string meetingNumber)
        {
            delAppointmentConfirmBtn.Tag = meetingNumber;
            delAppointmentConfirmContainer.Visibility = Visibility.Visible;
        }

        private void DelAppointmentConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            delAppointmentConfirmContainer.Visibility = Visibility.Collapsed;
            string meetingNumber = delAppointmentConfirmBtn.Tag as string;

            ShowLoadingBox();
            string status;
            try
            {
                status = App.ConferenceService.CancelConf(meetingNumber);
            }
            finally
            {
                HideLoadingBox();
            }

            if (status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString(CultureInfo.InvariantCulture))
            {
                logger.Info("meeting {0} cancelled", meetingNumber);
                DelAppointmentFinsihed?.Invoke();
            }
            else
            {
                ShowMessageBox(FindResource("common_failed").ToString(), string.Empty);
            }
        }

        private void DelAppointmentCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            delAppointmentConfirmContainer.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Invitation box for the Invite* meeting: invite contacts to it
        /// </summary>
        public void ShowInviteBox()
        {
            inviteMeetingNameText.Text = InviteMeetingName;
            inviteMeetingInfoText.Text = string.Format(CultureInfo.CurrentCulture, "{0}    {1:yyyy-MM-dd HH:mm} - {2:HH:mm}",
                InviteMeetingNumber, InviteMeetingStartTime, InviteMeetingStartTime.AddMinutes(InviteMeetingDuration));

            contactsForInvite.DisableSingleCallMode();
            contactsForInvite.SetCallBtnOperateMode(Contacts.ContactCallBtnOperateMode.InviteToJoin);
            contactsForInvite.SetCustomizeText(FindResource("inviteInMeeting_inviteButton").ToString());
            contactsForInvite.SetVirtualMeetingId(InviteVirtualMeetingId);
            contactsForInvite.SetInitialSelectedContacts(RalbeVikWebAPI.GetMeetingHaveInvitedContacts(InviteVirtualMeetingId));
            ((IControlBase)contactsForInvite).Init();

            inviteBoxContainer.Visibility = Visibility.Visible;
        }

        private void CloseInviteBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            inviteBoxContainer.Visibility = Visibility.Collapsed;
        }

        #endregion
    }
}

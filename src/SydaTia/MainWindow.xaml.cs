using SydaTia.Controls;
using SydaTia.Models.Response;
using SydaTia.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace SydaTia
{
    /// <summary>
    /// Main window after login: hosts the meeting controls (each with Tag = this window, Init() when its page is shown),
    /// the user menu (profile, mobile number, password, recordings, devices, proxy, updates, log out) and the
    /// window-wide overlays (message, loading, delete confirmation, invitation, disabled operation)
    /// </summary>
    public partial class MainWindow : Window
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Page shown by each tab button
        /// </summary>
        private readonly Dictionary<ToggleButton, FrameworkElement> pages = new Dictionary<ToggleButton, FrameworkElement>();

        /// <summary>
        /// The window closes for good only when the user logs out; otherwise closing hides it to the tray
        /// </summary>
        private bool closingForLogOut;

        /// <summary>
        /// Room terminals invited to the meeting of the invitation box
        /// </summary>
        private List<RoomsTerminalInfoBaseModel> invitedRoomTerminals = new List<RoomsTerminalInfoBaseModel>();

        /// <summary>
        /// User menu entries: the text key is also the item's name
        /// </summary>
        private static readonly string[] UserMenuItems =
        {
            "MainWindow_MenuProfile", "MainWindow_MenuMobilePhone", "MainWindow_MenuChangePassword", "MainWindow_MenuRecordings",
            "MainWindow_MenuDeviceSettings", "MainWindow_MenuProxySettings", "MainWindow_MenuCheckUpdate", "MainWindow_MenuLogOut"
        };

        #region Constructors

        public MainWindow()
        {
            InitializeComponent();

            // JoinMeeting is ActionMode's default value, so setting it raises no change callback: run what the callback runs
            joinMeetingControl.SetControls();

            pages.Add(myMeetingsTabBtn, content_MyMeetings);
            pages.Add(scheduleMeetingTabBtn, content_ScheduleMeeting);
            pages.Add(joinMeetingTabBtn, joinMeetingControl);
            pages.Add(shareScreenTabBtn, shareScreenControl);
            pages.Add(contactsTabBtn, contactsControl);
            pages.Add(meetingRoomsTabBtn, meetingRoomsPage);
            pages.Add(applyMeetingRoomTabBtn, applyMeetingRoomControl);
            CreateQuickStartControl();
            foreach (FrameworkElement page in pages.Values)
            {
                page.Tag = this;
            }
            contactsForInvite.Tag = this;

            contactsControl.SetCallBtnOperateMode(Contacts.ContactCallBtnOperateMode.MeetingCall);
            roomDatePicker.SelectedDateChanged += RoomDatePicker_SelectedDateChanged;
            meetingRoomSelectControl.MeetingRoomSelected += MeetingRoomSelectControl_MeetingRoomSelected;
            meetingRoomSelectControl.PageChanged += MeetingRoomSelectControl_PageChanged;

            foreach (string menuTextKey in UserMenuItems)
            {
                var menuItem = new SideMenuItem { Name = menuTextKey, Height = 34 };
                menuItem.SetResourceReference(SideMenuItem.MenuTextProperty, menuTextKey);
                userMenu.AddMenuItem(menuItem);
            }
            userMenu.SetSelectedMenuIndex(-1);
            userMenu.MenuItemIndexChanged += UserMenu_MenuItemIndexChanged;
        }

        /// <summary>
        /// Quick start page by account type: the personal room (Exclusive) or an instant meeting (Shared, Concurrent)
        /// </summary>
        private void CreateQuickStartControl()
        {
            FrameworkElement oldControl;
            if (pages.TryGetValue(quickStartTabBtn, out oldControl))
            {
                pagesContainer.Children.Remove(oldControl);
            }

            UserControl quickStartControl = App.AccountType == AccountType.Exclusive
                ? (UserControl)new MyExclusiveMeetingRoomControl() : new ShareUserQuickStartMeeting();
            quickStartControl.Tag = this;
            quickStartControl.Visibility = Visibility.Collapsed;
            pagesContainer.Children.Add(quickStartControl);
            pages[quickStartTabBtn] = quickStartControl;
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
            LoadUserInfo();
            SwitchToFirstTab();
        }

        /// <summary>
        /// Takes the user data from App (after login or a profile change) and shows it
        /// </summary>
        private void LoadUserInfo()
        {
            NickName = App.NickName;
            LoginName = App.UserName;
            SiteURL = App.SiteURL;
            avatarImageBrush = App.HeadPicutureBitmapImage != null
                ? new ImageBrush(App.HeadPicutureBitmapImage) { Stretch = Stretch.UniformToFill } : null;
            PreviewAvatarImageBrush = avatarImageBrush;
            avatarTextImage = string.IsNullOrEmpty(NickName) ? string.Empty : NickName.Substring(0, 1).ToUpperInvariant();

            ShowUserInfo();
        }

        /// <summary>
        /// Shows the user data set from outside (after an account switch) and reloads the pages for that user
        /// </summary>
        public void ForceRefresh()
        {
            if (App.HeadPicutureBitmapImage == null)
            {
                // the caller sets only the letter then: drop the previous user's picture
                avatarImageBrush = null;
                PreviewAvatarImageBrush = null;
            }
            ShowUserInfo();

            CreateQuickStartControl();
            foreach (FrameworkElement page in pages.Values)
            {
                page.Visibility = Visibility.Collapsed;
            }
            SwitchToFirstTab();
        }

        private void ShowUserInfo()
        {
            nickNameText.Text = NickName;
            userInfoPanel.ToolTip = string.IsNullOrEmpty(SiteURL) ? LoginName : LoginName + " (" + SiteURL + ")";
            avatarText.Text = avatarTextImage;
            avatarImage.Fill = avatarImageBrush;
            avatarImage.Visibility = avatarImageBrush != null ? Visibility.Visible : Visibility.Collapsed;
            contactsTabBtn.Visibility = App.SupportIM ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Shows "My Meetings", reloading its list
        /// </summary>
        public void SwitchToFirstTab()
        {
            myMeetingsTabBtn.IsChecked = true;
            ShowPage(myMeetingsTabBtn);
        }

        private void TabBtn_Checked(object sender, RoutedEventArgs e)
        {
            ShowPage((ToggleButton)sender);
        }

        private void ShowPage(ToggleButton tabBtn)
        {
            FrameworkElement page = pages[tabBtn];
            if (page.Visibility == Visibility.Visible || !IsLoaded)
            {
                return;
            }

            foreach (FrameworkElement other in pages.Values)
            {
                other.Visibility = other == page ? Visibility.Visible : Visibility.Collapsed;
            }
            titleText.Text = tabBtn.Content.ToString();

            if (page == meetingRoomsPage)
            {
                SearchMeetingRooms();
            }
            else
            {
                ((IControlBase)page).Init();
            }
        }

        /// <summary>
        /// The hosted controls switch between each other (edit a meeting, back to the list): keep the tab buttons in step
        /// </summary>
        private void Content_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                ToggleButton tabBtn = sender == content_MyMeetings ? myMeetingsTabBtn : scheduleMeetingTabBtn;
                tabBtn.IsChecked = true;
                titleText.Text = tabBtn.Content.ToString();
            }
        }

        #endregion

        #region Meeting rooms

        /// <summary>
        /// Rooms and their meetings on the chosen day (from now on when it is today)
        /// </summary>
        private void SearchMeetingRooms()
        {
            DateTime startTime = roomDatePicker.SelectedDate.Date == DateTime.Today ? DateTime.Now : roomDatePicker.SelectedDate;
            meetingRoomSelectControl.SearchMeetingRooms(startTime, DateTime.MinValue, 0, 0);
        }

        private void RoomDatePicker_SelectedDateChanged(DateTime selectedDate)
        {
            SearchMeetingRooms();
        }

        /// <summary>
        /// Another page of rooms was loaded (or page 1 again after the paging bar's reset): show their bookings from the
        /// chosen day, as the first search does
        /// </summary>
        private void MeetingRoomSelectControl_PageChanged(List<Appointment> appointments)
        {
            DateTime startTime = meetingRoomSelectControl.StartTime;
            DateTime scrollTime = startTime.Date == DateTime.Today ? startTime : startTime.Date.AddHours(8);
            foreach (MeetingItemControl item in meetingRoomSelectControl.meetingList.Children.OfType<MeetingItemControl>())
            {
                item.timePicker.GenerateTimes(scrollTime, true);
            }
        }

        /// <summary>
        /// A room's time period was booked: schedule a meeting at that time, for that room size
        /// </summary>
        private void MeetingRoomSelectControl_MeetingRoomSelected(MeetingRoom room, List<DateTime> selectedPeriod, DateTime periodStartTime)
        {
            if (selectedPeriod == null || selectedPeriod.Count == 0)
            {
                ShowMessageBox(FindResource("MainWindow_SelectRoomTimePrompt").ToString(), string.Empty);
                return;
            }

            // the period holds the first and the last selected 15-minute block
            DateTime startTime = selectedPeriod.Min();
            TimeSpan duration = selectedPeriod.Max().AddMinutes(15) - startTime;

            scheduleMeetingTabBtn.IsChecked = true;
            AppointmentControl schedulePage = content_ScheduleMeeting;
            schedulePage.datePicker.SetDate(startTime);
            schedulePage.timeInput.SetTime(startTime);
            schedulePage.hourSelectComboBox.SelectedItem = (int)duration.TotalHours;
            schedulePage.minuteSelectComboBox.SelectedItem = duration.Minutes;

            if (App.AccountType == AccountType.Shared)
            {
                int capacityIndex = App.ConferenceService.GetMeetingRoomsAvailability(startTime, (int)duration.TotalMinutes)
                    .FindIndex(p => p.Capacity == room.SeatNumber);
                if (capacityIndex >= 0)
                {
                    schedulePage.CapacityWithAvailabilityComboBox.SelectedIndex = capacityIndex;
                }
            }
        }

        #endregion

        #region User menu

        private void UserMenuBtn_Click(object sender, RoutedEventArgs e)
        {
            userMenuPopup.IsOpen = true;
        }

        private void UserMenu_MenuItemIndexChanged(int oldIndex, int newIndex, string title, string name)
        {
            userMenuPopup.IsOpen = false;
            userMenu.SetSelectedMenuIndex(-1);

            switch (name)
            {
                case "MainWindow_MenuProfile":
                    new ProfileWindow { Owner = this }.ShowDialog();
                    LoadUserInfo();
                    break;
                case "MainWindow_MenuMobilePhone":
                    BindMobilePhoneNumber();
                    break;
                case "MainWindow_MenuChangePassword":
                    new ChangePasswordWindow { Owner = this }.ShowDialog();
                    break;
                case "MainWindow_MenuRecordings":
                    MeetingRecordingFilesWindow.ShowSingleWindow();
                    break;
                case "MainWindow_MenuDeviceSettings":
                    App.ConferenceService.ShowSettingDlg(new WindowInteropHelper(this).Handle, (int)Top, (int)Left, true);
                    break;
                case "MainWindow_MenuProxySettings":
                    new ProxySettingsWindow { Owner = this }.ShowDialog();
                    break;
                case "MainWindow_MenuCheckUpdate":
                    CheckForUpdates();
                    break;
                case "MainWindow_MenuLogOut":
                    LogOut();
                    break;
            }
        }

        private void BindMobilePhoneNumber()
        {
            var bindWindow = new BindMobilePhoneNumberWindow
            {
                Owner = this,
                IsFirstBind = false,
                LoginName = App.UserName,
                HashedPassword = App.Password
            };
            bindWindow.ShowDialog();

            if (bindWindow.BindSuccess)
            {
                App.MobilePhoneNumber = bindWindow.MobilePhoneNumber;
                App.UserHasBoundMobilePhoneNumber = true;
            }
        }

        private void CheckForUpdates()
        {
            ShowLoadingBox();
            CheckingVerstionResult newestVersion;
            try
            {
                newestVersion = App.AppService.GetNewestVersionInformation();
            }
            finally
            {
                HideLoadingBox();
            }

            if (newestVersion == null || newestVersion.Data == null)
            {
                ShowMessageBox(FindResource("MainWindow_LatestVersionPrompt").ToString(), string.Empty);
                return;
            }

            new UpgradePopupWindow(newestVersion) { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Ends the session and goes back to the login window
        /// </summary>
        private void LogOut()
        {
            logger.Info("log out {0}", App.UserName);
            App.LogOut();

            var loginWindow = new LoginWindow();
            Application.Current.MainWindow = loginWindow;
            loginWindow.Show();
            closingForLogOut = true;
            this.Close();
        }

        /// <summary>
        /// Closing hides the window: the tray icon brings it back (App.TrayIcon_Click) and the tray menu exits the app
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!closingForLogOut)
            {
                e.Cancel = true;
                this.Hide();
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
            ShowMessageBox(FindResource("MainWindow_KickoutPrompt").ToString(), string.Empty);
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

            invitePhoneNumbersBox.Text = string.Empty;
            inviteBySmsPanel.Visibility = App.DisableInviteBySMS ? Visibility.Collapsed : Visibility.Visible;
            if (!App.DisableInviteBySMS)
            {
                smsPreviewText.Text = App.ConferenceService.SMSInfo(InviteMeetingNumber, InvitationLanguage);
            }
            LoadRoomTerminals();

            inviteBoxContainer.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The site's room terminals for the Invite* meeting: the invited ones checked
        /// </summary>
        private void LoadRoomTerminals()
        {
            invitedRoomTerminals = App.ConferenceService.GetInvitedRoomsForMeeting(InviteMeetingNumber);
            roomTerminalsPanel.Children.Clear();
            foreach (RoomsTerminalInfoBaseModel terminal in invitedRoomTerminals.Concat(App.ConferenceService.GetAvailableRoomsForMeeting(InviteMeetingNumber)))
            {
                roomTerminalsPanel.Children.Add(new CheckBox
                {
                    Content = terminal.TerminalName,
                    Tag = terminal.RegistrationCode,
                    IsChecked = invitedRoomTerminals.Contains(terminal),
                    Margin = new Thickness(0, 0, 12, 4)
                });
            }
            roomTerminalsRow.Visibility = roomTerminalsPanel.Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Invites the checked room terminals (they are called when the meeting starts) and cancels the unchecked invited ones
        /// </summary>
        private void InviteRoomTerminalsBtn_Click(object sender, RoutedEventArgs e)
        {
            List<string> checkedCodes = roomTerminalsPanel.Children.OfType<CheckBox>()
                .Where(c => c.IsChecked == true).Select(c => (string)c.Tag).ToList();
            List<string> invitedCodes = invitedRoomTerminals.Select(t => t.RegistrationCode).ToList();
            List<string> toInvite = checkedCodes.Except(invitedCodes).ToList();
            List<string> toCancel = invitedCodes.Except(checkedCodes).ToList();

            bool done = (toInvite.Count == 0 || App.ConferenceService.InviteRoomsPro(InviteMeetingNumber, toInvite))
                && (toCancel.Count == 0 || App.ConferenceService.CancelRoomsProInvitation(InviteMeetingNumber, toCancel));
            LoadRoomTerminals();
            ShowMessageBox(FindResource(done ? "MainWindow_RoomTerminalsSaved" : "common_failed").ToString(), string.Empty);
        }

        /// <summary>
        /// Language of the SMS and e-mail invitation texts: that of the user interface
        /// </summary>
        private static string InvitationLanguage
        {
            get { return Properties.Settings.Default.Culture == "zh-cn" ? "zh" : "en"; }
        }

        /// <summary>
        /// Invites the numbers typed (separated by commas) to the meeting by SMS
        /// </summary>
        private void SendSmsBtn_Click(object sender, RoutedEventArgs e)
        {
            List<string> phoneNumbers = invitePhoneNumbersBox.Text.Split(new[] { ',', '，', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (phoneNumbers.Count == 0)
            {
                return;
            }

            bool sent = App.ConferenceService.SendMSM(InviteMeetingNumber, InvitationLanguage, Models.Response.ConfStatus.Start, phoneNumbers);
            ShowMessageBox(FindResource(sent ? "MainWindow_SmsSent" : "common_failed").ToString(), string.Empty);
        }

        /// <summary>
        /// Puts the e-mail invitation text on the clipboard
        /// </summary>
        private void CopyEmailInvitationBtn_Click(object sender, RoutedEventArgs e)
        {
            string meetingUrl;
            string content = App.ConferenceService.EmailInfo(InviteMeetingNumber, InvitationLanguage, out meetingUrl);
            if (string.IsNullOrEmpty(content))
            {
                ShowMessageBox(FindResource("common_failed").ToString(), string.Empty);
                return;
            }

            Clipboard.SetText(content);
            ShowMessageBox(FindResource("inviteInMeeting_copyInviteContentSuccess").ToString(), string.Empty);
        }

        private void CloseInviteBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            inviteBoxContainer.Visibility = Visibility.Collapsed;
        }

        #endregion
    }
}

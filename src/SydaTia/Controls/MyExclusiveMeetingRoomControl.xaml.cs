/*
 * Lets an exclusive-account user view and edit the options and host password of their private
 * meeting room, and quick-start it. Init loads the room's options from the conference service once
 * into ConfModel and copies them into the checkboxes and password box. quickStartBtn_Click reads
 * the controls back through PopulateInfo, checks the password, saves the room with ModifyConfRoom
 * and then starts the meeting. The password box shows a resource text as a placeholder, and typed
 * or pasted input is limited to ASCII letters and digits.
 */
using SydaTia.Models.Response;
using SydaTia.ViewModels;
using NLog;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SydaTia.Controls
{
    /// <summary>
    /// MyExclusiveMeetingRoomControl.xaml 的交互逻辑
    /// </summary>
    public partial class MyExclusiveMeetingRoomControl : UserControl, IControlBase
    {
        /// <summary>
        /// Set only when the server returns the room, so a failed lookup is tried again on the next
        /// Init.
        /// </summary>
        private bool initialized;

        public ZSConfModel ConfModel
        {
            get;
            set;
        }

        private void InitMeetingRoom()
        {
            // The meeting number is stored even when the lookup returns null, so a later save
            // still targets the private room.
            ConfModel.MeetingNumber = App.PrivateMeetingNumber;

            var confModel = App.ConferenceService.GetConfBymeetingNumber(App.PrivateMeetingNumber);
            if (confModel != null)
            {
                ConfModel.OptionJbh = confModel.OptionJbh == OptionJbhStatus.Yes;
                ConfModel.OptionVideoHost = confModel.optionVideoHost == OptionVideoHostStatus.Yes;
                ConfModel.OptionVideoParticipants = confModel.optionVideoParticipants == OptionVideoParticipantsStatus.Yes;
                ConfModel.HostKey = confModel.HostKey;
                initialized = true;
            }
        }

        public MyExclusiveMeetingRoomControl()
        {
            BizDebugger.Instance.Debug("Start init MyExclusiveMeetingRoomControl");
            InitializeComponent();

            this.ConfModel = new ZSConfModel();
            DataObject.AddPastingHandler(txtPW, PasteHandler);

            // Keeps a reference to the quick-start button in a static member of App.
            App.ExclusiveUserQuickStartBtn = this.quickStartBtn;
        }

        public void Init()
        {
            if (!initialized)
            {
                InitMeetingRoom();
            }
            // The custom format groups the digits from the right, so 12345678901 becomes "123 4567
            // 8901 " with a trailing space; a non-numeric number makes Convert.ToInt64 throw.
            this.meetingNum.Text = string.Format("{0:### #### #### }", Convert.ToInt64(App.PrivateMeetingNumber));
            if (initialized && !string.IsNullOrEmpty(ConfModel.HostKey))
            {
                this.txtPW.Text = ConfModel.HostKey;
            }
            else
            {
                // With no saved host key, the placeholder text is shown; PopulateInfo and the
                // focus handler recognise it by comparing against the same resource.
                this.txtPW.Text = this.FindResource("myExclusiveMeeting_meetingPW").ToString();
            }
            this.hostVideo.IsChecked = ConfModel.OptionVideoHost;
            this.participantVideo.IsChecked = ConfModel.OptionVideoParticipants;
            this.beforeHost.IsChecked = ConfModel.OptionJbh;
        }

        private void PopulateInfo()
        {
            ConfModel.OptionJbh = beforeHost.IsChecked == true;
            ConfModel.OptionVideoHost = hostVideo.IsChecked == true;
            ConfModel.OptionVideoParticipants = participantVideo.IsChecked == true;
            // Placeholder text counts as no password, so an untouched box saves an empty HostKey.
            if (txtPW.Text.Equals(this.FindResource("myExclusiveMeeting_meetingPW").ToString()))
            {
                ConfModel.HostKey = string.Empty;
            }
            else
            {
                ConfModel.HostKey = this.txtPW.Text.Trim();
            }
        }

        private void quickStartBtn_Click(object sender, RoutedEventArgs e)
        {
            var mw = this.Tag as MainWindow;

            mw.ShowLoadingBox();
            try
            {
                PopulateInfo();

                // An empty password is allowed, but a non-empty one must have at least 6
                // characters; the exception passes through the catch below, which releases the
                // meeting and rethrows.
                if (!string.IsNullOrEmpty(ConfModel.HostKey) && ConfModel.HostKey.Length < 6)
                {
                    throw new RalbeVikUIBizException(this.TryFindResource("InvalidMeetingPassword").ToString());
                }

                // This returns after PopulateInfo has already changed ConfModel, without saving
                // it; the finally block still hides the loading box.
                if (App.InMeetingProcess)
                    return;
                
                App.AccountService.ModifyConfRoom(ConfModel);

                App.ConferenceService.ExclusiveUserQuickStartConference();
            }
            catch (Exception)
            {
                App.ReleaseMeeting();
                throw;
            }
            finally
            {
                mw.HideLoadingBox();
            }
        }

        // to handle the placeholder things.
        private void txtPWPlaceholder_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.txtPW.Text == this.FindResource("myExclusiveMeeting_meetingPW").ToString())
            {
                this.txtPW.Text = "";
            }
        }

        private bool IsAlphabetic(string s)
        {
            // Accepts only ASCII letters and digits, and an empty string fails because of the plus
            // sign.
            var regex = new Regex("^[a-zA-Z0-9]+$");
            return regex.IsMatch(s);
        }

        private void txtPW_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsAlphabetic(e.Text)) e.Handled = true;
        }

        private void txtPW_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space and IME-composed keys are blocked here because they do not reach the
            // PreviewTextInput filter as plain text.
            if ((e.Key == Key.Space) || (e.Key == Key.ImeProcessed)) e.Handled = true;
        }

        private void PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            bool isValid = false;
            // A paste is cancelled unless it carries a string made entirely of letters and digits.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string paste = e.DataObject.GetData(typeof(string)) as string;
                if (IsAlphabetic(paste))
                {
                    isValid = true;
                }
            }
            if (!isValid)
            {
                e.CancelCommand();
            }
        }
    }
}

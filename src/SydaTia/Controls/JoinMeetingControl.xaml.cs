/*
 * A join-meeting form with a name box, a digits-only meeting ID box, a popup list of past meeting
 * IDs and audio and video opt-out check boxes. Init loads the history and fills in the name once.
 * joinBtn_Click then checks both boxes against their placeholder text, strips spaces and dashes
 * from the ID, calls App.JoinMeeting and reloads the history. ActionMode decides whether the join
 * button is registered with App as the join button or the share-screen button. In share-screen
 * mode the check boxes are hidden and audio and video are forced off.
 */
using SydaTia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SydaTia.Controls
{
    /// <summary>
    /// Interaction logic for JoinMeetingControl.xaml
    /// </summary>
    public partial class JoinMeetingControl : UserControl, IControlBase
    {
        /// <summary>
        /// With no default given, the value starts at the enum's zero value, and the callback runs
        /// only when the value changes, so SetControls runs only after ActionMode is assigned a
        /// different value.
        /// </summary>
        public static readonly DependencyProperty ActionModeProperty =
        DependencyProperty.Register("ActionMode", typeof(ActionMode), typeof(JoinMeetingControl), new PropertyMetadata(ActionModeChangedCallback));

        /// <summary>
        /// Makes RenderData fill the name only on its first run, so later Init calls keep whatever
        /// the user typed.
        /// </summary>
        private bool HasSetName;

        private static void ActionModeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // In the designer, SetControls would write to App, so it is skipped.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(d))
                return;

            if (d is JoinMeetingControl)
            {
                (d as JoinMeetingControl).SetControls();
            }
        }

        private List<MeetingHistoryItem> listMeetingHistory = new List<MeetingHistoryItem>();
        public JoinMeetingControl()
        {
            BizDebugger.Instance.Debug("Start init JoinMeetingControl");
            InitializeComponent();
            DataObject.AddPastingHandler(txtMeetingID, new DataObjectPastingEventHandler(OnPasteMeetingID));
        }

        private void OnPasteMeetingID(object sender, DataObjectPastingEventArgs e)
        {
            string txt = e.DataObject.GetData(DataFormats.UnicodeText) as string ?? string.Empty;
            txt = txt.Trim();
            txt = txt.Replace(" ", string.Empty);
            txt = txt.Replace("-", string.Empty);
            // Keeps only the leading digits: "123-456 789abc" becomes "123456789abc", the first
            // non-digit 'a' sits at index 9, and "123456789" is pasted. If every character is a
            // digit, First throws and the catch keeps the whole string.
            try
            {
                char ch = txt.First(p => !char.IsDigit(p));
                int index = txt.IndexOf(ch);
                txt = txt.Substring(0, index);
            }
            catch (Exception) { }

            // An empty result, such as from pasting "abc", cancels the paste entirely.
            if (txt.Length > 0)
            {
                DataObject data = new DataObject();
                data.SetText(txt);
                e.DataObject = data;
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void RenderData()
        {
            if (!HasSetName)
            {
                txtName.Text = App.NickName;
                HasSetName = true;
            }
            App.ConferenceService.GetHistoryConferenceIDs("");
            if (string.IsNullOrEmpty(txtMeetingID.Text))
            {
                txtMeetingID.Text = this.FindResource("joinMeeting_meetingID").ToString();
            }
        }

        private void ShowJoinHistoryBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selection lets choosing the same entry again raise SelectionChanged.
            meetingListBox.SelectedIndex = -1;
            meetingListPopup.IsOpen = !meetingListPopup.IsOpen;
        }

        private void meetingListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (meetingListBox.SelectedItem != null)
            {
                // Indexing listMeetingHistory works because LoadListBoxData assigns that same list
                // as the ItemsSource.
                txtMeetingID.Text = listMeetingHistory[meetingListBox.SelectedIndex].MeetingID;
                meetingListPopup.IsOpen = false;
            }
        }

        private void ClearHistory_Click(object sender, RoutedEventArgs e)
        {
            meetingListPopup.IsOpen = false;
            txtMeetingID.Text = "";
            App.ConferenceService.ClearMeetingIDHistory();
            // Reloading after clearing finds no IDs, so the history button is collapsed.
            LoadListBoxData();
        }

        private void txtMeetingID_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void joinBtn_Click(object sender, RoutedEventArgs e)
        {
            var mainwindow = this.Tag as MainWindow;
            // A box that is empty or still shows its placeholder counts as missing; the prompt and
            // early return happen only when Tag holds a MainWindow.
            if ((string.IsNullOrEmpty(txtMeetingID.Text) || txtMeetingID.Text == this.FindResource("joinMeeting_meetingID").ToString()) ||
                (string.IsNullOrEmpty(txtName.Text) || txtName.Text == this.FindResource("joinMeeting_name").ToString()))
            {
                if (this.Tag != null && this.Tag is MainWindow)
                {
                    mainwindow.ShowMessageBox(this.FindResource("login_meetingIDPrompt").ToString(), "");
                    return;
                }
            }
            mainwindow.ShowLoadingBox();
            string txtId = txtMeetingID.Text;
            //支持拷贝粘贴会议号
            txtId = txtId.Trim();
            // Same space and dash stripping as the paste handler, but without cutting at the first
            // non-digit.
            txtId = txtId.Replace(" ", string.Empty);
            txtId = txtId.Replace("-", string.Empty);
            try
            {
                var turnOffAudio = TurnOffAudioCheckBox.IsChecked.GetValueOrDefault();
                var turnOffVideo = TurnOffVideoCheckBox.IsChecked.GetValueOrDefault();
                if (ActionMode == ActionMode.ShareScreen)
                {
                    turnOffAudio = true;
                    turnOffVideo = true;
                }
                // JoinMeetingForShareScreen is set only when sharing and the join succeeded; every
                // other outcome clears it.
                bool result = App.JoinMeeting(txtName.Text, txtId, null, null, null, null, turnOffAudio, turnOffVideo);
                if (ActionMode == ActionMode.ShareScreen && result)
                {
                    App.JoinMeetingForShareScreen = true;
                }
                else
                {
                    App.JoinMeetingForShareScreen = false;
                }
            }
            catch (Exception)
            {
                // On failure the meeting is released and the exception rethrown, so the history
                // reload is skipped; the finally block hides the loading box on every path.
                App.ReleaseMeeting();
                mainwindow.HideLoadingBox();
                throw;
            }
            finally
            {
                mainwindow.HideLoadingBox();
            }
            LoadListBoxData();
        }
        private void LoadListBoxData()
        {
            listMeetingHistory.Clear();
            // The returned list replaces the field and may be null, which the check below handles.
            listMeetingHistory = App.ConferenceService.GetHistoryConferenceIDs("");

            if (listMeetingHistory != null && listMeetingHistory.Any())
            {
                // The history button is visible only when at least one past ID exists.
                ShowJoinHistoryBtn.Visibility = Visibility.Visible;
                meetingListPopup.Visibility = Visibility.Visible;
                meetingListBox.ItemsSource = listMeetingHistory;
            }
            else
            {
                ShowJoinHistoryBtn.Visibility = Visibility.Collapsed;
                meetingListPopup.Visibility = Visibility.Visible;
            }
        }

        public void Init()
        {
            // History is loaded before RenderData, which fills the name once and puts the
            // placeholder into an empty ID box.
            LoadListBoxData();
            RenderData();
            if (ActionMode == ActionMode.ShareScreen)
            {
                // Hidden rather than Collapsed keeps the check boxes' layout space in share-screen
                // mode.
                TurnOffAudioCheckBox.Visibility = TurnOffVideoCheckBox.Visibility = Visibility.Hidden;
                joinBtn.Content = this.TryFindResource("joinMeeting_shareScreen").ToString();
            }
        }

        private void txtName_GotFocus(object sender, RoutedEventArgs e)
        {
            if (txtName.Text == this.FindResource("joinMeeting_name").ToString())
            {
                txtName.Text = "";
            }
        }

        private void txtName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtName.Text))
            {
                txtName.Text = this.FindResource("joinMeeting_name").ToString();
            }
        }

        private void txtMeetingID_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text that contains a non-digit; pasted text goes through
            // OnPasteMeetingID instead.
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void txtMeetingID_PreviewKeyDown(object sender, KeyEventArgs e)
        {
             // Space is blocked on key down as well, so it cannot enter the ID box.
             if (e.Key == System.Windows.Input.Key.Space)
            {
                e.Handled = true;
            }
        }

        private void txtMeetingID_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus removes the placeholder so typing starts from an empty box, and losing focus
            // while empty puts it back.
            if (txtMeetingID.Text == this.FindResource("joinMeeting_meetingID").ToString())
            {
                txtMeetingID.Text = "";
            }
        }

        private void txtMeetingID_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtMeetingID.Text))
            {
                txtMeetingID.Text = this.FindResource("joinMeeting_meetingID").ToString();
            }

        }
        #region Interface
        public ActionMode ActionMode
        {
            get { return (ActionMode)GetValue(ActionModeProperty); }
            set { SetValue(ActionModeProperty, value); }
        }

        /// <summary>
        /// Any mode other than JoinMeeting is treated as share screen, and the join button is
        /// published to App under that role.
        /// </summary>
        public void SetControls()
        {
            if (this.ActionMode == ActionMode.JoinMeeting)
            {
                NativeMethods.OutputDebugStringW("Start init JoinMeetingControl, joinmeeting");
                App.JoinBtnInMainWindow = this.joinBtn;
            }
            else
            {
                NativeMethods.OutputDebugStringW("Start init JoinMeetingControl, ShareScreen");
                App.ShareScreenButtonInMainWindow = this.joinBtn;
            }
        }
        #endregion
    }
}

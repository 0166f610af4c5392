/*
 * A WPF user control that collects a quick-start meeting's topic, host password, duration and room
 * capacity, and filters keyboard, IME and paste input as it arrives. Topic text is rejected if it
 * contains any of the nine characters Windows forbids in file names or would go past 128
 * characters. Pasted topic text that fits has those characters turned into spaces. Password text
 * is limited to ASCII letters and digits, up to 10 characters. Each rejection shows a prompt that
 * a fresh 3-second DispatcherTimer hides. Init and duration changes re-query room availability and
 * rebuild the capacity list, which RoomCapacity reads by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using SydaTia.Models.Response;

namespace SydaTia.Controls
{
    /// <summary>
    /// ShareTypeUserQuickStartMeetingCommonControl.xaml 的交互逻辑
    /// </summary>
    public partial class ShareTypeUserQuickStartMeetingCommonControl : UserControl, IControlBase
    {
        #region members
        /// <summary>
        /// Replaced on every rejection, so the 3-second countdown always runs from the latest
        /// rejected input.
        /// </summary>
        DispatcherTimer timerHideTopicPrompt;
        DispatcherTimer timerHidePswdPrompt;
        /// <summary>
        /// Filled by UpdateAvailableRooms in the same order as the items of availableParties, so a
        /// combo-box index is also an index into this list.
        /// </summary>
        List<RoomCapacityModel> RoomsCapacityList;
        #endregion

        #region properties
        /// <summary>
        /// When above zero, UpdateAvailableRooms picks the first vacant room with at least this
        /// capacity instead of keeping the previous selection.
        /// </summary>
        public int MinimumParticipantCount { get; set; }
        public string MeetingTopic
        {
            get
            {
                return txtTopic.Text;
            }
        }

        public string MeetingPassword
        {
            get
            {
                return textHostPassword.Text;
            }
        }

        public int MeetingDuration
        {
            get
            {
                // Total minutes, for example hour 1 and minute 30 give 90.
                return hourInput.SelectedNumber * 60 + minuteInput.SelectedNumber;
            }
        }

        public int RoomCapacity{

            get
            {
                // Valid only after UpdateAvailableRooms has filled the list and an item is
                // selected, since both the list and the selected index come from that method.
                return RoomsCapacityList[availableParties.SelectedIndex].Capacity;
            }

        }
        #endregion


        #region public
        public ShareTypeUserQuickStartMeetingCommonControl()
        {
            InitializeComponent();
            // The default topic is the user's nickname followed by the localized suffix from the
            // resources.
            txtTopic.Text = App.NickName + this.FindResource("appointment_defaultMeetingName")?.ToString();
            // Hours 0 to 23 and minutes 0, 15, 30 and 45, so the longest duration is 23 h 45 min.
            for (int i = 0; i < 24; i++)
            {
                hourInput.AddItem(i);
            }
            for (int i = 0; i < 4; i++)
            {
                minuteInput.AddItem(i * 15);
            }

            // Pasting, IME composition updates and committed text input are each hooked, so topic
            // text is checked on every path by which it can arrive.
            DataObject.AddPastingHandler(txtTopic, this.OnPasteToMeetingTopic);
            TextCompositionManager.AddPreviewTextInputUpdateHandler(txtTopic, txtTopic_PreviewTextInputUpdate);
            TextCompositionManager.AddPreviewTextInputHandler(txtTopic, txtTopic_PreviewTextInput);

            DataObject.AddPastingHandler(textHostPassword, this.PasteMeetingPswdHandler);

            MinimumParticipantCount = 0;
        }

        public void Init()
        {
            // Index 1 of the hours and index 0 of the minutes gives a default duration of 60
            // minutes.
            hourInput.SelectItemIndex(1);
            minuteInput.SelectItemIndex(0);
            textHostPassword.Text = string.Empty;

            UpdateAvailableRooms();
        }
        #endregion

        #region meeting participant count and duration

        /// <summary>
        /// Availability depends on the duration, so any change re-queries. The argument is ignored
        /// because both inputs are read again.
        /// </summary>
        private void ConfDurationChanged(int selectedNumber)
        {
            UpdateAvailableRooms();
        }

        #endregion

        #region meeting topic
        private void OnPasteToMeetingTopic(object sender, DataObjectPastingEventArgs e)
        {
            string TextInput = e.DataObject.GetData(DataFormats.UnicodeText) as string;
            // Length after the paste replaces the selection. For example, 120 characters with 5
            // selected plus 10 pasted gives 125 and is allowed, while 14 pasted gives 129 and is
            // rejected.
            if (txtTopic.Text.Length - txtTopic.SelectionLength + TextInput.Length > 128)
            {
                // The whole paste is cancelled, not truncated to fit.
                e.CancelCommand();
                MeetingTopicPromptTextBlock.Text = this.FindResource("appointment_MeetingTopicLengthPrompt").ToString();
                MeetingTopicPrompt.Visibility = Visibility.Visible;
                // The old timer is stopped so that its tick cannot hide the new prompt early.
                if (timerHideTopicPrompt != null)
                {
                    timerHideTopicPrompt.Stop();
                    timerHideTopicPrompt = null;
                }
                timerHideTopicPrompt = new DispatcherTimer();
                timerHideTopicPrompt.Interval = new TimeSpan(0, 0, 3);
                timerHideTopicPrompt.Tick += TimerHideTopicPrompt_Tick;
                timerHideTopicPrompt.Start();
            }
            else
            {
                // Forbidden characters become spaces rather than causing a rejection. The length
                // stays the same, so the check above still holds.
                TextInput = TextInput.Replace("\\", " ");
                TextInput = TextInput.Replace("/", " ");
                TextInput = TextInput.Replace(":", " ");
                TextInput = TextInput.Replace("\"", " ");
                TextInput = TextInput.Replace("*", " ");
                TextInput = TextInput.Replace("?", " ");
                TextInput = TextInput.Replace("<", " ");
                TextInput = TextInput.Replace(">", " ");
                TextInput = TextInput.Replace("|", " ");

                // Replacing the DataObject makes the text box insert the cleaned text instead of
                // the clipboard's.
                var dataObject = new DataObject();
                dataObject.SetText(TextInput);
                e.DataObject = dataObject;
            }
        }

        /// <summary>
        /// Shared by both text-input hooks. Setting e.Handled blocks the input, and the prompt
        /// explains why.
        /// </summary>
        void PreviewMeetingTopicTextInput(string TextInput, TextCompositionEventArgs e, bool CheckLength)
        {
            char[] invalidCharacters = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
            bool containInvalidCharacter = false;
            bool moreThan128Char = false;

            foreach (char t in invalidCharacters)
            {
                if (TextInput.IndexOf(t) >= 0)
                {
                    containInvalidCharacter = true;
                    break;
                }
            }
            if (CheckLength && txtTopic.Text.Length - txtTopic.SelectionLength + TextInput.Length > 128)
            {
                moreThan128Char = true;
                MeetingTopicPromptTextBlock.Text = this.FindResource("appointment_MeetingTopicLengthPrompt").ToString();
            }
            // Set after the length message, so when both problems apply the invalid-character
            // message is the one shown.
            if (containInvalidCharacter)
            {
                MeetingTopicPromptTextBlock.Text = this.FindResource("appointment_InvalidCharacterInMeetingTopic").ToString();
            }
            if (containInvalidCharacter || moreThan128Char)
            {
                e.Handled = true;
                MeetingTopicPrompt.Visibility = Visibility.Visible;
                if (timerHideTopicPrompt != null)
                {
                    timerHideTopicPrompt.Stop();
                    timerHideTopicPrompt = null;
                }
                timerHideTopicPrompt = new DispatcherTimer();
                timerHideTopicPrompt.Interval = new TimeSpan(0, 0, 3);
                timerHideTopicPrompt.Tick += TimerHideTopicPrompt_Tick;
                timerHideTopicPrompt.Start();
            }
        }

        private void txtTopic_PreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            // Checking the composition text lets forbidden characters or overlong input be refused
            // while an IME is still composing, before the text is committed.
            PreviewMeetingTopicTextInput(e.TextComposition.CompositionText, e, true);
        }

        private void txtTopic_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            PreviewMeetingTopicTextInput(e.Text, e, true);
        }

        private void TimerHideTopicPrompt_Tick(object sender, EventArgs e)
        {
            MeetingTopicPrompt.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region meeting password
        /// <summary>
        /// Same restartable 3-second prompt pattern as the topic prompt, kept in its own timer.
        /// </summary>
        void ShowMeetingPswdPrompt()
        {
            MeetingPswdPrompt.Visibility = Visibility.Visible;
            if (timerHidePswdPrompt != null)
            {
                timerHidePswdPrompt.Stop();
                timerHidePswdPrompt = null;
            }
            timerHidePswdPrompt = new DispatcherTimer();
            timerHidePswdPrompt.Interval = new TimeSpan(0, 0, 3);
            timerHidePswdPrompt.Tick += TimerHidePswdPrompt_Tick;
            timerHidePswdPrompt.Start();
        }

        private void TimerHidePswdPrompt_Tick(object sender, EventArgs e)
        {
            MeetingPswdPrompt.Visibility = Visibility.Collapsed;
        }

        bool IsAlphabetic(string s)
        {
            // Despite its name, this accepts ASCII digits too. An empty string fails because the
            // pattern needs at least one character.
            Regex r = new Regex("^[a-zA-Z0-9]+$");
            return r.IsMatch(s);
        }

        private void textHostPassword_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            bool IsAlpha = IsAlphabetic(e.Text);
            bool IsCanceled = false;
            // Length after the typed text replaces the selection. For example, 10 characters with
            // none selected plus one typed gives 11 and is rejected.
            int TextLength = textHostPassword.Text.Length - textHostPassword.SelectionLength + e.Text.Length;
            if (!IsAlpha || TextLength > 10)
            {
                IsCanceled = true;
            }
            e.Handled = IsCanceled;

            if (IsCanceled)
            {
                ShowMeetingPswdPrompt();
            }
        }

        private void textHostPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space and keys an IME is handling are blocked at key-down, keeping spaces and
            // composed text out of the password.
            if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
            {
                e.Handled = true;
            }
        }

        private void PasteMeetingPswdHandler(object sender, DataObjectPastingEventArgs e)
        {
            // only when this is allowed will the text actually be pasted
            // e.CancelCommand() prevents the text from being pasted
            bool needAccept = false;

            // Data not available as a string leaves needAccept false, so the paste is cancelled.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string TextInput = e.DataObject.GetData(typeof(string)) as string;
                if (IsAlphabetic(TextInput))
                    needAccept = true;

                // Same 10-character rule as typing, counted after replacing the selection.
                if (needAccept == true && textHostPassword.Text.Length - textHostPassword.SelectionLength + TextInput.Length > 10)
                {
                    needAccept = false;
                }
            }
            if (!needAccept)
            {
                e.CancelCommand();
                ShowMeetingPswdPrompt();
            }
        }
        #endregion

        #region available meeting rooms

        void UpdateAvailableRooms()
        {
            int conferenceDuration = hourInput.SelectedNumber * 60 + minuteInput.SelectedNumber;
            // Availability is queried from the current time for the chosen duration.
            RoomsCapacityList = App.ConferenceService.GetMeetingRoomsAvailability(DateTime.Now, conferenceDuration, 0);

            // Read before Clear, because clearing the items resets the selection.
            var lastSelectedCapIndex = availableParties.SelectedIndex;

            availableParties.Items.Clear();
            foreach (RoomCapacityModel item in RoomsCapacityList)
            {
                string capacityString;
                // Each item shows the capacity followed by the localized vacant or engaged word.
                if (item.AvailableCount > 0)
                {
                    string roomVacant = this.FindResource("RoomVacant").ToString();
                    capacityString = string.Format("{0} {1}", item.Capacity, roomVacant);
                }
                else
                {
                    string roomEngaged = this.FindResource("RoomEngaged").ToString();
                    capacityString = string.Format("{0} {1}", item.Capacity, roomEngaged);
                }
                availableParties.Items.Add(capacityString);
            }

            if (RoomsCapacityList.Count > 0)
            {
                // With a minimum set, the selection is chosen by capacity and vacancy, not by the
                // earlier index.
                if (MinimumParticipantCount > 0)
                {
                    int i;
                    for (i = 0; i < RoomsCapacityList.Count; i++)
                    {
                        if (RoomsCapacityList[i].Capacity >= MinimumParticipantCount && RoomsCapacityList[i].AvailableCount > 0)
                        {
                            availableParties.SelectedIndex = i;
                            break;
                        }

                    }

                    // No vacant room met the minimum, so the last entry is selected.
                    if (i >= RoomsCapacityList.Count)
                    {
                        availableParties.SelectedIndex = RoomsCapacityList.Count - 1;
                    }
                }
                else
                {
                    // Without a minimum, the previous index is restored, or the first room is
                    // selected when nothing was selected before.
                    if (lastSelectedCapIndex < 0)
                    {
                        availableParties.SelectedIndex = 0;
                    }
                    else
                    {
                        availableParties.SelectedIndex = lastSelectedCapIndex;
                    }
                }
            }
        }
        #endregion
    }
}

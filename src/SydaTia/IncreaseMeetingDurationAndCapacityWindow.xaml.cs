/*
 * A two-tab WPF dialog that lets the user pick an extra meeting duration, in half-hour steps, or
 * extra capacity, in steps of five seats, and submits either one through
 * RalbeVikWebAPI.IncreaseMeetingDurationAndCapacity for App.CurrentMeetingNumber. The Duration and
 * Capacity property setters are the single place that refreshes the text boxes and the enabled
 * state of the step and apply buttons, and every click handler re-parses the text box first so
 * typed edits are honoured. Limits come from CurrentDuration, CurrentCapacity and
 * MeetingMaxCapacity, which UpdateLeftAvailableConcurrentCount loads from the server; until it
 * runs they stay at 0, 0 and 500. Results appear in an in-window message layer whose confirm
 * button closes the window, and Window_Closing only hides it, so one instance can be shown
 * repeatedly.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using SydaTia.Models.Response;
using System.Globalization;
using NLog;
using Newtonsoft.Json;

namespace SydaTia
{
    /// <summary>
    /// IncreaseMeetingDurationAndCapacityWindow.xaml 的交互逻辑
    /// </summary>
    public partial class IncreaseMeetingDurationAndCapacityWindow
    {
        #region Constructor

        public IncreaseMeetingDurationAndCapacityWindow()
        {
            this.InitializeComponent();

            // Set only after InitializeComponent, because the Tab setter writes to named XAML
            // controls that do not exist before it.
            Tab = TabType.Duration;
        }

        /// <summary>
        /// Resets both pending increments through their setters, so the text boxes show zero and
        /// the decrease and apply buttons are disabled.
        /// </summary>
        public void SetDefault()
        {
            Capacity = 0;
            Duration = 0;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close and hiding instead keeps this window object alive for reuse.
            this.Hide();
            e.Cancel = true;
        }
        #endregion

        #region Tabs

        public enum TabType
        {
            Duration,
            Capacity
        }

        /// <summary>
        /// Backing field for Tab; only the setter applies the matching visuals.
        /// </summary>
        private TabType Tab_;

        /// <summary>
        /// Shared by all instances; the highlighted tab gets the blue background and white text,
        /// the other tab a white background with grey border and text.
        /// </summary>
        static SolidColorBrush kTabNormalBackgroundBrush = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        static SolidColorBrush kTabNormalForegroundBrush = new SolidColorBrush(Color.FromRgb(128, 128, 128));
        static SolidColorBrush kTabHighlightBackgroundBrush = new SolidColorBrush(Color.FromRgb(39, 154, 255));
        static SolidColorBrush ktabHighlightForegroundBrush = new SolidColorBrush(Color.FromRgb(255, 255, 255));

        public TabType Tab
        {
            get
            {
                return Tab_;
            }

            set
            {
                Tab_ = value;

                // Swaps colours between the two tab headers and shows only the matching input
                // panel; a value outside the two enum members leaves the visuals unchanged.
                switch (Tab_)
                {
                    case TabType.Duration:
                        DurationTabBorder.Background = kTabHighlightBackgroundBrush;
                        DurationTabBorder.BorderBrush = kTabHighlightBackgroundBrush;
                        DurationTabTextBlock.Foreground = ktabHighlightForegroundBrush;

                        CapacityTabBorder.Background = kTabNormalBackgroundBrush;
                        CapacityTabBorder.BorderBrush = kTabNormalForegroundBrush;
                        CapacityTabTextBlock.Foreground = kTabNormalForegroundBrush;

                        IncreaseDurationContainer.Visibility = System.Windows.Visibility.Visible;
                        IncreaseCapacityContainer.Visibility = System.Windows.Visibility.Hidden;
                        break;

                    case TabType.Capacity:
                        DurationTabBorder.Background = kTabNormalBackgroundBrush;
                        DurationTabBorder.BorderBrush = kTabNormalForegroundBrush;
                        DurationTabTextBlock.Foreground = kTabNormalForegroundBrush;

                        CapacityTabBorder.Background = kTabHighlightBackgroundBrush;
                        CapacityTabBorder.BorderBrush = kTabHighlightBackgroundBrush;
                        CapacityTabTextBlock.Foreground = ktabHighlightForegroundBrush;

                        IncreaseDurationContainer.Visibility = System.Windows.Visibility.Hidden;
                        IncreaseCapacityContainer.Visibility = System.Windows.Visibility.Visible;
                        break;
                }
            }
        }

        private void DurationTabBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Tab = TabType.Duration;
        }

        private void CapacityTabBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Tab = TabType.Capacity;
        }
        #endregion

        #region Duration

        /// <summary>
        /// Pending extra duration in hours, not minutes; handlers sometimes write it directly
        /// through TryParse, bypassing the setter.
        /// </summary>
        private double Duration_;
        private const double kDurationStep = 0.5;
        /// <summary>
        /// Meeting's current length in minutes, as loaded from the server.
        /// </summary>
        private int CurrentDuration;

        private double Duration
        {
            get
            {
                return Duration_;
            }

            set
            {
                Duration_ = value;

                // The small epsilon treats any value that is effectively zero as zero, so a
                // floating-point remainder cannot leave the buttons enabled.
                if (Duration_ < 0.000001)
                {
                    DecreaseDurationValueBtn.IsEnabled = false;
                    ApplyDurationIncreaseBtn.IsEnabled = false;
                }
                else
                {
                    DecreaseDurationValueBtn.IsEnabled = true;
                    ApplyDurationIncreaseBtn.IsEnabled = true;
                }

                // Checks whether one more step would push the meeting past 1440 minutes (24
                // hours); for example with CurrentDuration 1380 and Duration 0.5 the sum is 1380 +
                // 60 = 1440, still allowed, but at Duration 1.0 it is 1470 and the increase button
                // is disabled.
                int new_duration = CurrentDuration + (int)((Duration + kDurationStep) * 60);
                if (new_duration > 1440)
                {
                    IncreaseDurationValueBtn.IsEnabled = false;
                }
                else
                {
                    IncreaseDurationValueBtn.IsEnabled = true;
                }

                // Formatted with one decimal under the invariant culture, so 1.5 always shows as
                // "1.5" whatever the user's locale.
                InputDurationTextBox.Text = Duration_.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private void DecreaseDurationValueBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var text = InputDurationTextBox.Text;
            if (String.IsNullOrEmpty(text))
            {
                Duration = 0;
                return;
            }

            // Parsing straight into the backing field picks up manual edits without triggering the
            // setter; on failure TryParse leaves Duration_ at 0 before the setter is called.
            var result = Double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out Duration_);
            if (result == false)
            {
                Duration = 0;
                return;
            }

            double new_duration = Duration - kDurationStep;
            // Clamps instead of going negative; for example text "0.3" gives -0.2, so the value
            // becomes 0.
            if (new_duration < 0.0)
            {
                Duration = 0;
                return;
            }

            Duration -= kDurationStep;
        }

        private void IncreaseDurationValueBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var text = InputDurationTextBox.Text;
            if (String.IsNullOrEmpty(text))
            {
                Duration = 0;
                return;
            }

            // Same direct parse as the decrease handler so a typed value is the base for the step.
            var result = Double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out Duration_);
            if (result == false)
            {
                Duration = 0;
                return;
            }

            // Repeats the setter's 1440-minute check; when the next step would exceed it the click
            // is ignored and the value is left unchanged.
            int newDuration = CurrentDuration + (int)((Duration + kDurationStep) * 60); //转成分钟
            if (newDuration > 1440)
            {
                return;
            }

            Duration += kDurationStep;
        }
        #endregion

        #region Capacity

        /// <summary>
        /// Pending extra seats, whole numbers only.
        /// </summary>
        private int Capacity_;
        private const int kCapacityStep = 5;
        /// <summary>
        /// Current capacity and the server-side ceiling; 500 is only the value used before
        /// UpdateLeftAvailableConcurrentCount succeeds.
        /// </summary>
        private int CurrentCapacity;
        private int MeetingMaxCapacity = 500;

        private int Capacity
        {
            get
            {
                return Capacity_;
            }

            set
            {
                Capacity_ = value;

                // Exact zero test is enough here because capacity is an integer.
                if (value == 0)
                {
                    DecreaseCapacityValueBtn.IsEnabled = false;
                    ApplyCapacityIncreaseBtn.IsEnabled = false;
                }
                else
                {
                    DecreaseCapacityValueBtn.IsEnabled = true;
                    ApplyCapacityIncreaseBtn.IsEnabled = true;
                }

                // For example with CurrentCapacity 480 and MeetingMaxCapacity 500, Capacity 15
                // gives 500 and keeps increase enabled, while Capacity 20 gives 505 and disables
                // it.
                int newCapacity = CurrentCapacity + Capacity_ + kCapacityStep;
                if (newCapacity > MeetingMaxCapacity)
                {
                    IncreaseCapacityValueBtn.IsEnabled = false;
                }
                else
                {
                    IncreaseCapacityValueBtn.IsEnabled = true;
                }

                InputCapacityTextBox.Text = Capacity_.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private void DecreaseCapacityValueBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var text = InputCapacityTextBox.Text;
            if (String.IsNullOrEmpty(text))
            {
                Capacity = 0;
                return;
            }

            // Parses into the backing field, as the duration handlers do, so the typed number
            // becomes the base for the step.
            var result = int.TryParse(text, out Capacity_);
            if (result == false)
            {
                Capacity = 0;
                return;
            }

            int newCapacity = Capacity - kCapacityStep;
            // Clamps at zero; for example text "3" gives -2, so the value becomes 0.
            if (newCapacity < 0)
            {
                Capacity = 0;
                return;
            }

            Capacity -= kCapacityStep;
        }

        private void IncreaseCapacityValueBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var text = InputCapacityTextBox.Text;
            if (String.IsNullOrEmpty(text))
            {
                Capacity = 0;
                return;
            }

            var result = int.TryParse(text, out Capacity_);
            if (result == false)
            {
                Capacity = 0;
                return;
            }

            // When the next step would exceed the ceiling the increase button is disabled directly
            // and the value stays as typed.
            int newCapacity = CurrentCapacity + Capacity + kCapacityStep;
            if (newCapacity > MeetingMaxCapacity)
            {
                IncreaseCapacityValueBtn.IsEnabled = false;
                return;
            }

            Capacity += kCapacityStep;
        }

        private void InputDurationTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            string text = e.Text;
            // Accepts digits and the decimal point only; one other character cancels the whole
            // composition. Malformed text such as several dots is caught later by the parse in the
            // button handlers, which resets to 0.
            for(int i = 0; i < text.Length; i++)
            {
                char c = text[i];

                if ((c >= '0' && c <= '9') || c == '.')
                {
                    continue;
                }

                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Digits only, so capacity text never carries a sign or separator.
        /// </summary>
        private void InputCapacityTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string text = e.Text;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];

                if ((c >= '0' && c <= '9'))
                {
                    continue;
                }

                e.Handled = true;
                return;
            }
        }

        private void InputCapacityTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // TextChanged can fire while the XAML is still loading, before these buttons are
            // assigned.
            if (DecreaseCapacityValueBtn == null || ApplyCapacityIncreaseBtn == null)
            {
                return;
            }

            string text = InputCapacityTextBox.Text;
 
            // Only the decrease and apply buttons follow the typed text; the increase button and
            // Capacity_ are left for the click handlers to update.
            if (String.IsNullOrEmpty(text) 
                || string.IsNullOrWhiteSpace(text))
            {
                DecreaseCapacityValueBtn.IsEnabled = false;
                ApplyCapacityIncreaseBtn.IsEnabled = false;

                return;
            }

            int value;
            bool is_digit = int.TryParse(text, out value);
            // Text that does not parse as int, such as a number too large for int, leaves the
            // button states as they were.
            if (!is_digit)
            {
                return;
            }
  
            if (value == 0)
            {
                DecreaseCapacityValueBtn.IsEnabled = false;
                ApplyCapacityIncreaseBtn.IsEnabled = false;
                return;
            }

            DecreaseCapacityValueBtn.IsEnabled = true;
            ApplyCapacityIncreaseBtn.IsEnabled = true;
        }

        private void InputCapacityTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Space and IME-processed keys are blocked here because they can insert text without
            // passing through the digit filter in PreviewTextInput.
            if (e.Key == System.Windows.Input.Key.Space
                || e.Key == System.Windows.Input.Key.ImeProcessed)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region ConcurrentLeftCount

        /// <summary>
        /// Loads the meeting's current duration, capacity and maximum capacity, and shows how many
        /// more seats may be added; it should run before the window is used so the step limits are
        /// real.
        /// </summary>
        public void UpdateLeftAvailableConcurrentCount()
        {
            try
            {
                var info = RalbeVikWebAPI.GetMeetingCommonInfo(App.CurrentMeetingNumber, "");
                // With no meeting info the earlier limits are kept and the tip text is not
                // changed.
                if (info == null)
                {
                    return;
                }

                int left = RalbeVikWebAPI.GetLeftConcurrentCountWithoutLogin(App.CurrentMeetingNumber, "");

                MeetingMaxCapacity = info.MaxCapacity;
                CurrentCapacity = info.Capacity;
                CurrentDuration = info.Duration;

                // Remaining seats are the server's left count minus those already used, floored at
                // zero; for example left 200 and capacity 150 gives 50, while capacity 250 gives
                // 0.
                int availableCount = left - CurrentCapacity;
                if (availableCount <= 0)
                {
                    availableCount = 0;
                }

                var tipsTemplate = this.TryFindResource("IncreaseMeetingDurationAndCapacityWindow_MaxIncrementTips").ToString();
                AvailableCapacityIncrementTipsTextBlock.Text = String.Format(CultureInfo.InvariantCulture, tipsTemplate, availableCount);
            }
            catch (Exception ex)
            {
                // Any failure, from the web calls or resource lookup, is only logged, so the
                // window keeps its previous values.
                LogManager.GetCurrentClassLogger().Error(ex);
            }
        }
        #endregion

        private void ApplyDurationIncreaseBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var durationStr = InputDurationTextBox.Text;
            if (String.IsNullOrEmpty(durationStr))
            {
                Duration = 0;
                return;
            }

            // Re-reads the text box so the submitted amount is what is shown, not an older stepped
            // value.
            var result = Double.TryParse(durationStr, NumberStyles.Float, CultureInfo.InvariantCulture, out Duration_);
            if (result == false)
            {
                Duration = 0;
                return;
            }

            // Requests under 0.1 hours are dropped silently, without a message.
            if (Duration < 0.1)
            {
                return;
            }

            // Unlike the step buttons this uses the exact hours; for example CurrentDuration 1400
            // with 0.7 hours gives 1442 and nothing is sent.
            if (CurrentDuration + Duration * 60 > 1440)
            {
                return;
            }

            // Converts hours to whole minutes, truncating; 1.5 hours sends 90.
            int minutes = (int)(Duration * 60);

            IncreaseMeetingDurationAndCapacityResponseData response;
            // Capacity 0 means only the duration is increased in this request.
            var isSuccess = RalbeVikWebAPI.IncreaseMeetingDurationAndCapacity(App.CurrentMeetingNumber, minutes, 0, out response);
            if (isSuccess)
            {
                //展示提示信息
                Duration = 0;
                Capacity = 0;

                var successPromptTemplate = this.TryFindResource("IncreaseMeetingDurationAndCapacityWindow_IncreaseDurationSuccessPrompt").ToString();
                // The server's new total duration becomes the base for later step limits.
                CurrentDuration = response.Duration;

                var endTime = response.StartTime.AddMinutes(response.Duration);
                // Rebuilding from ticks labels the computed end time as UTC whatever its original
                // kind, so ToLocalTime shifts it into the user's time zone before formatting as
                // HH:mm.
                var utcEndTime = new DateTime(endTime.Ticks, DateTimeKind.Utc);
                var localEndTime = utcEndTime.ToLocalTime();
                var endTimeStr = localEndTime.ToString("HH:mm", CultureInfo.InvariantCulture);
                var tipsMessage = String.Format(CultureInfo.InvariantCulture, successPromptTemplate, endTimeStr);

                ShowMessageBox(tipsMessage);
                // Stop then prepare re-arms the app's concurrent-meeting prompt against the new
                // end time.
                App.StopConcurrentMeetingPrompt();
                App.PrepareConcurrentMeetingPrompt();
            }
            else
            {
                ShowMessageBox(this.TryFindResource("appointment_ConcurrentReserveError").ToString());
            }
        }

        private void ApplyCapacityIncreaseBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var capacityStr = InputCapacityTextBox.Text;
            if (String.IsNullOrEmpty(capacityStr))
            {
                Capacity = 0;
                return;
            }

            var result = int.TryParse(capacityStr, out Capacity_);
            if (result == false)
            {
                Capacity = 0;
                return;
            }

            // Zero or negative seat requests are ignored without a message.
            if (Capacity < 1)
            {
                return;
            }

            IncreaseMeetingDurationAndCapacityResponseData response;

            // For example with MeetingMaxCapacity 500 and CurrentCapacity 480, a request for 30 is
            // refused and the message offers the 20 seats still available.
            if (Capacity + CurrentCapacity > MeetingMaxCapacity)
            {
                //参数不合法
                var expansionPromptTemplate = this.TryFindResource("IncreaseMeetingDurationAndCapacityWindow_CapacityExpansionPrompt").ToString();
                var content = string.Format(CultureInfo.InvariantCulture, expansionPromptTemplate, MeetingMaxCapacity - CurrentCapacity);
                ShowMessageBox(content);
                return;
            }

            // Duration 0 means only capacity is increased in this request.
            var isSuccess = RalbeVikWebAPI.IncreaseMeetingDurationAndCapacity(App.CurrentMeetingNumber, 0, Capacity, out response);
            if (isSuccess)
            {
                //展示提示信息
                Duration = 0;
                Capacity = 0;
                // The response's party count is treated as the new total capacity and is the
                // number shown to the user.
                CurrentCapacity = response.ConfParties;
                var successPromptTemplate = this.TryFindResource("IncreaseMeetingDurationAndCapacityWindow_IncreaseCapacitySuccessPrompt").ToString();
                var content = string.Format(CultureInfo.InvariantCulture, successPromptTemplate, response.ConfParties);
                ShowMessageBox(content);
            }         
            else
            {
                ShowMessageBox(this.TryFindResource("appointment_ConcurrentReserveError").ToString());
            }
        }

        /// <summary>
        /// Shows an overlay inside this window rather than a separate dialog, so the message stays
        /// with the window and blocks nothing else.
        /// </summary>
        private void ShowMessageBox(string message)
        {
            MessageBlock.Text = message;

            MessageBoxLayer.Visibility = System.Windows.Visibility.Visible;
        }

        private void ConfirmMessageBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MessageBoxLayer.Visibility = System.Windows.Visibility.Hidden;

            // Every message, success or error, ends by closing, which Window_Closing turns into
            // hiding.
            this.Close();
        }
    }
}

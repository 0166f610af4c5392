/*
 * Edits an hour and a minute in two text boxes on top of a stored DateTime whose date part is
 * carried along. Typed characters are intercepted in PreviewTextInput and passed to
 * CheckInput_H_Value or CheckInput_M_Value, which build two-digit values no higher than 23 or 59;
 * Backspace and Delete are swallowed. The Up and Down keys and the add and subtract buttons step
 * the hour or the minute, depending on which box last got focus, through the private SelectedTime
 * setter. That setter writes zero-padded text and raises SelectedTimeChanged on a change, while
 * the getter re-parses the boxes onto the stored date. SetTime writes the same way without raising
 * the event.
 */
namespace SydaTia.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for TimeInputControl.xaml
    /// </summary>
    public partial class TimeInputControl : UserControl
    {

        #region Constructors

        public TimeInputControl()
        {
            BizDebugger.Instance.Debug("Start init TimeInputControl");
            this.InitializeComponent();
            this.innerControls.Add(this.textBox_H);
            this.innerControls.Add(this.textBox_M);
            // PreviewKeyDown tunnels from this control down to the focused box, so arrow keys
            // reach this handler before the TextBox handles them.
            this.PreviewKeyDown += TimeInputControl_PreviewKeyDown;
            // LostFocus bubbles up from the inner boxes, so this also runs when focus moves from
            // one box to the other, not only when it leaves the control.
            this.LostFocus += TimeInputControl_LostFocus;
        }

        void TimeInputControl_LostFocus(object sender, RoutedEventArgs e)
        {
            textBox_H.Background = Brushes.White;
            textBox_M.Background = Brushes.White;
        }

        #endregion

        #region [Fields]

        /// <summary>
        /// DateTime.MinValue means no time was ever given; the SelectedTime getter then substitutes
        /// DateTime.Now, so the date part comes from the current day.
        /// </summary>
        private DateTime theSelectedTime;

        /// <summary>
        /// Set by the GotFocus handlers and never cleared on losing focus, so these flags remember
        /// the last box focused even after a button takes focus.
        /// </summary>
        private bool is_H_GetFocus;

        private bool is_M_GetFocus;

        /// <summary>
        /// The boxes that SetFocusStatus highlights or resets.
        /// </summary>
        private List<TextBox> innerControls = new List<TextBox>();

        #endregion

        #region [Methods]

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Recomputes the hour box's left margin on every render, so it follows the control's
            // current size.
            this.LayoutControls();
        }

        private void LayoutControls()
        {
            var toolBarUsedWidth = this.textBox_M.ActualWidth + this.textBox_H.ActualWidth + label.ActualWidth + subTimeBtn.ActualWidth;
            // Centers the boxes roughly: with ActualWidth 200 and 140 used by the children,
            // emptyWidth is 30 and the hour box gets a left margin of 6. Only the hour box is
            // moved.
            var emptyWidth = (this.ActualWidth - toolBarUsedWidth) / 2;
            Thickness t = new Thickness(emptyWidth / 5, 0, 0, 0);
            textBox_H.Margin = t;
        }

        private void TimeInputControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the four arrow keys are acted on, and the event is not marked handled, so the
            // TextBox still sees them.
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                this.SwitchAndSetTextbox(e.Key);
            }
        }

        public DateTime SelectedTime
        {
            get
            {
                // Replaces the unset value before its year, month and day are used below.
                if (theSelectedTime == DateTime.MinValue)
                {
                    theSelectedTime = DateTime.Now;
                }

                string H = textBox_H.Text.Trim();
                // Pads single digits because the exact format "HH:mm" needs two digits each: hour
                // "7" and minute "5" become "07:05". The month and day are padded below for the
                // same reason, so month 3 becomes "03".
                if (H.Length == 1)
                {
                    H = "0" + H;
                }
                string M = textBox_M.Text.Trim();
                if (M.Length == 1)
                {
                    M = "0" + M;
                }
                string theMouth = theSelectedTime.Month.ToString();
                if (theMouth.Length == 1)
                {
                    theMouth = "0" + theMouth;
                }
                string theDay = theSelectedTime.Day.ToString();
                if (theDay.Length == 1)
                {
                    theDay = "0" + theDay;
                }

                DateTime parsedTime;
                // If parsing fails, for example with an empty box, the stored time is returned
                // unchanged. On success the getter also overwrites the stored time, so each read
                // folds the box text back in.
                if (DateTime.TryParseExact(theSelectedTime.Year.ToString() + "-" + theMouth + "-" + theDay + " " + H + ":" + M, 
                    "yyyy-MM-dd HH:mm", 
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedTime))
                {
                    theSelectedTime = parsedTime;
                }

                return theSelectedTime;
            }
            private set
            {
                // Reading SelectedTime here first folds the current box text into the stored time,
                // so the change test compares against what the boxes showed.
                DateTime oldTime = this.SelectedTime;

                // A one-character minute is 0 to 9 and gets a leading zero: minute 7 is written as
                // "07".
                if (value.Minute.ToString().Trim().Length == 1)
                {
                    textBox_M.Text = "0" + value.Minute;
                }
                else
                {
                    textBox_M.Text = value.Minute.ToString();
                }

                if (value.Hour.ToString().Trim().Length == 1)
                {
                    textBox_H.Text = "0" + value.Hour;
                }
                else
                {
                    textBox_H.Text = value.Hour.ToString();
                }

                theSelectedTime = value;
                if (oldTime != value && SelectedTimeChanged != null)
                {
                    SelectedTimeChanged(value);
                }
            }
        }

        /// <summary>
        /// Steps the hour when the hour box last had focus, otherwise the minute, which is also the
        /// choice when neither box has been focused yet.
        /// </summary>
        private void AddTimeOrSubTime(bool isAdd)
        {
            // To add hour
            if (is_H_GetFocus)
            {
                // Focusing the box runs its GotFocus handler, which highlights it again, so the
                // highlight returns to the box after the button click took focus.
                textBox_H.Focus();
                textBox_H.Background = Brushes.SkyBlue;
                if (isAdd)
                {
                    // Whole DateTime arithmetic crosses midnight: 23:30 plus an hour gives 00:30
                    // of the next day, and that new date is kept for later parsing.
                    SelectedTime = SelectedTime.AddHours(+1);
                }
                else
                {
                    SelectedTime = SelectedTime.AddHours(-1);
                }
            }
            // To add minute
            else if (is_M_GetFocus)
            {
                textBox_M.Focus();
                textBox_M.Background = Brushes.SkyBlue;
                if (isAdd)
                {
                    SelectedTime = SelectedTime.AddMinutes(+1);
                }
                else
                {
                    // Subtracting at 00:00 gives 23:59 of the previous day, which also carries
                    // into the stored date.
                    SelectedTime = SelectedTime.AddMinutes(-1);
                }
            }
            else
            {
                if (isAdd)
                {
                    SelectedTime = SelectedTime.AddMinutes(+1);
                }
                else
                {
                    SelectedTime = SelectedTime.AddMinutes(-1);
                }
            }
        }

        /// <summary>
        /// Up and Down step the minute only when the minute box last had focus, and otherwise step
        /// the hour, including when neither box was focused. This differs from the buttons, which
        /// fall back to the minute.
        /// </summary>
        private void SwitchAndSetTextbox(Key key)
        {
            if (key == Key.Up)
            {
                if (is_M_GetFocus)
                {
                    SelectedTime = SelectedTime.AddMinutes(+1);
                }
                else
                {
                    SelectedTime = SelectedTime.AddHours(+1);
                }
            }
            else if (key == Key.Down)
            {
                if (is_M_GetFocus)
                {
                    SelectedTime = SelectedTime.AddMinutes(-1);
                }
                else
                {
                    SelectedTime = SelectedTime.AddHours(-1);
                }
            }

            // Both Left and Right switch to the other box: from the hour box the focus request
            // goes right, from the minute box it goes left, whichever of the two arrows was
            // pressed.
            if (key == Key.Left)
            {
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Right);
                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                
                if (keyboardFocus == textBox_H)
                {
                    keyboardFocus.MoveFocus(request);
                }
                else if (keyboardFocus == textBox_M)
                {
                    TraversalRequest requestIn = new TraversalRequest(FocusNavigationDirection.Left);
                    keyboardFocus.MoveFocus(requestIn);
                }
            }
            else if (key == Key.Right)
            {
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Left);
                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;

                if (keyboardFocus == textBox_M)
                {
                    keyboardFocus.MoveFocus(request);
                }
                else if (keyboardFocus == textBox_H)
                {
                    TraversalRequest requestIn = new TraversalRequest(FocusNavigationDirection.Right);
                    textBox_H.MoveFocus(requestIn);
                }
            }
        }

        private void SwitchControls(Key key, Control control)
        {
            if (key == Key.Left)
            {
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Left);
                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                if (keyboardFocus == control)
                {
                    keyboardFocus.MoveFocus(request);

                    return;
                }
                TraversalRequest requestIn = new TraversalRequest(FocusNavigationDirection.Right);
                keyboardFocus.MoveFocus(requestIn);
            }
            else if (key == Key.Right)
            {
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Right);
                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                if (keyboardFocus == control)
                {
                    keyboardFocus.MoveFocus(request);

                    return;
                }
                TraversalRequest requestIn = new TraversalRequest(FocusNavigationDirection.Left);
                keyboardFocus.MoveFocus(requestIn);
            }
        }

        private void addTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.AddTimeOrSubTime(true);
        }

        private void subTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.AddTimeOrSubTime(false);
        }

        /// <summary>
        /// Writes the boxes and stores the time without comparing against the old value and without
        /// raising SelectedTimeChanged, so code can set an initial time quietly.
        /// </summary>
        public void SetTime(DateTime newTime)
        {
            if (newTime.Minute.ToString().Trim().Length == 1)
            {
                textBox_M.Text = "0" + newTime.Minute;
            }
            else
            {
                textBox_M.Text = newTime.Minute.ToString();
            }

            if (newTime.Hour.ToString().Trim().Length == 1)
            {
                textBox_H.Text = "0" + newTime.Hour;
            }
            else
            {
                textBox_H.Text = newTime.Hour.ToString();
            }

            this.theSelectedTime = newTime;
        }

        public event Action<DateTime> SelectedTimeChanged;

        /// <summary>
        /// Highlights only the given box and resets every other box in innerControls to white.
        /// </summary>
        private void SetFocusStatus(TextBox focusedControl)
        {
            foreach (var control in innerControls)
            {
                if (control == focusedControl)
                {
                    control.Background = Brushes.SkyBlue;
                }
                else
                {
                    control.Background = Brushes.White;
                }
            }
        }

        private void textBox_H_GotFocus(object sender, RoutedEventArgs e)
        {
            SetFocusStatus(textBox_H);

            // Marks the hour as the part that arrow keys and buttons step.
            this.is_H_GetFocus = true;

            this.is_M_GetFocus = false;

            if (sender != null)
            {
                TextBox hour = sender as TextBox;
                // Selecting all text shows the whole value as the one being replaced, since typed
                // digits are processed by CheckInput_H_Value anyway.
                hour.SelectAll();
                // After the first focus the hour box's mouse-down handler is removed, so later
                // clicks reach the TextBox normally. The minute box keeps its handler.
                hour.PreviewMouseDown -= textBox_H_PreviewMouseDown;
            }
        }

        private void textBox_H_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox hour = sender as TextBox;
            if (hour.Text.Trim().Length == 1)
            {
                // Pads a single digit on leaving, so hour "7" shows as "07".
                hour.Text = "0" + hour.Text.Trim();
            }

            // Raised on every exit from the box, whether or not the value changed, with the time
            // read back through the getter.
            if (SelectedTimeChanged != null)
            {
                this.SelectedTimeChanged(this.SelectedTime);
            }
        }

        private void textBox_M_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox minute = sender as TextBox;
            if (minute.Text.Trim().Length == 1)
            {
                minute.Text = "0" + minute.Text.Trim();
            }

            if (SelectedTimeChanged != null)
            {
                this.SelectedTimeChanged(this.SelectedTime);
            }
        }

        private void textBox_H_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var control = sender as TextBox;
            if (control != null)
            {
                control.Focus();
                // Marking the click handled stops the TextBox from placing the caret, so the
                // selection made in GotFocus stays.
                e.Handled = true;
            }
        }

        private void textBox_M_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var control = sender as TextBox;
            if (control != null)
            {
                control.Focus();
                e.Handled = true;
            }
        }

        private void textBox_M_GotFocus(object sender, RoutedEventArgs e)
        {
            SetFocusStatus(textBox_M);

            this.is_M_GetFocus = true;

            this.is_H_GetFocus = false;

            if (sender != null)
            {
                (sender as TextBox).SelectAll();
            }
        }

        private void CheckInput_H_Value(int enteredValue)
        {
            // Builds the hour from successive digits. From "1", typing 5 gives 15. From "15",
            // typing 3 clears the full box and, since 15 > 9, gives "3". From "2", typing 7 would
            // make 27 > 23, so it gives "7". An empty box parses as 0, so a typed digit is
            // appended to "".
            var currentValue = textBox_H.Text.Trim();

            int oldValue;
            int.TryParse(currentValue, out oldValue);

            if (currentValue.Length == 2)
            {
                // A padded value such as "05" also counts as full: the box is cleared, 5 is not
                // above 9, and typing 1 gives 51 > 23, so the result is "1".
                textBox_H.Text = string.Empty;
            }

            if (oldValue > 9)
            {
                textBox_H.Text = enteredValue.ToString();
                return;
            }

            if (oldValue * 10 + enteredValue > 23)
            {
                textBox_H.Text = enteredValue.ToString();
                return;
            }

            textBox_H.Text = textBox_H.Text + enteredValue;
        }

        private void CheckInput_M_Value(int enteredValue)
        {
            // Same scheme with a limit of 59. From "4", typing 7 gives 47. From "6", typing 1
            // would make 61, so it gives "1". From a padded "05", typing 3 clears the box and 53
            // fits, so the result is "3".
            var currentValue = textBox_M.Text.Trim();

            int oldValue;
            int.TryParse(currentValue, out oldValue);

            if (currentValue.Length == 2)
            {
                textBox_M.Text = string.Empty;
            }

            if (oldValue > 9)
            {
                textBox_M.Text = enteredValue.ToString();
                return;
            }

            if (oldValue * 10 + enteredValue > 59)
            {
                textBox_M.Text = enteredValue.ToString();
                return;
            }

            textBox_M.Text = textBox_M.Text + enteredValue;
        }

        private void textBox_H_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of non-digits, so only all-digit input reaches
            // CheckInput_H_Value. The event is always handled, so the TextBox never inserts text
            // itself and every edit goes through the checks.
            var regex = new Regex("[^0-9]+");
            if (!regex.IsMatch(e.Text))
            {
                this.CheckInput_H_Value(int.Parse(e.Text));
            }
            e.Handled = true;
        }

        private void textBox_M_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex("[^0-9]+");
            if (!regex.IsMatch(e.Text))
            {
                this.CheckInput_M_Value(int.Parse(e.Text));
            }
            e.Handled = true;
        }

        private void textBox_H_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallowing Backspace and Delete means the text can only change by typing digits or
            // stepping the time.
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                e.Handled = true;
            }
        }

        private void textBox_M_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                e.Handled = true;
            }
        }
        #endregion
    }
}

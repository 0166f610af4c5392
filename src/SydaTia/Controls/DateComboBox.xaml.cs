/*
 * A date picker made of a button and a popup calendar. Clicking the button opens the popup through
 * IsExpanded, and picking a day writes SelectedDate with a time of day, raises SelectedDateChanged
 * and closes the popup. When the popup closes, a flag ignores a button click arriving within about
 * 100 ms, so that click does not reopen it at once. SetDate and SetStartDate let callers drive the
 * calendar from code.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SydaTia.Controls
{
    public partial class DateComboBox
    {
        public static readonly DependencyProperty SelectedDateProperty =
        DependencyProperty.Register("SelectedDate", typeof(DateTime), typeof(DateComboBox), new PropertyMetadata(DateTime.Now.Date));

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(DateComboBox), new PropertyMetadata(false));
        private bool ignoreClick;

        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        /// <summary>
        /// The setter also opens or closes the popup, so assigning this property is how the popup
        /// is shown.
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set
            {
                SetValue(IsExpandedProperty, value);
                calendarPopup.IsOpen = value;
            }
        }

        public DateComboBox()
        {
            BizDebugger.Instance.Debug("Start init DateComboBox");
            InitializeComponent();
            // The metadata default is computed once when the type is initialised, so each new
            // instance resets the value to today; SetCurrentValue keeps any binding on the
            // property in place.
            SetCurrentValue(SelectedDateProperty, DateTime.Now.Date);
            // Days before now cannot be shown until SetStartDate moves the start.
            calendar.DisplayDateStart = DateTime.Now;
        }

        private void expandBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!ignoreClick)
            {
                IsExpanded = true;
            }
            else
            {
                // A click during the ignore window only consumes the flag, so the next click opens
                // the popup.
                ignoreClick = false;
            }
        }

        private void calendarPopup_Closed(object sender, EventArgs e)
        {
            // Uses SetValue directly rather than the IsExpanded setter, so the popup that is
            // already closing is not touched again.
            SetValue(IsExpandedProperty, false);
            ignoreClick = true;
            // If no click consumes the flag, a background task clears it after 100 ms so later
            // clicks open the popup again.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(100);
                ignoreClick = false;
            });
        }

        private void calendar_SelectedDatesChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Skips a cleared selection or the day already held, so SetDate, which sets
            // SelectedDate before the calendar, raises no event.
            if (calendar.SelectedDate.HasValue && SelectedDate.Date != calendar.SelectedDate.Value.Date)
            {
                DateTime date;
                // Picking today keeps the current hour, minute and second; any other day becomes
                // that day at 08:00:00.
                if (calendar.SelectedDate.Value.Date == DateTime.Now.Date)
                {
                    date = new DateTime(calendar.SelectedDate.Value.Year, calendar.SelectedDate.Value.Month, calendar.SelectedDate.Value.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                }
                else
                {
                    date = new DateTime(calendar.SelectedDate.Value.Year, calendar.SelectedDate.Value.Month, calendar.SelectedDate.Value.Day, 8, 0, 0);
                }
                SelectedDate = date;
                SelectedDateChanged?.Invoke(SelectedDate);
            }

            // Closing here runs calendarPopup_Closed, which starts the click-ignore window.
            if (calendarPopup.IsOpen)
            {
                calendarPopup.IsOpen = false;
            }
        }

        public void SetDate(DateTime date)
        {
            SelectedDate = date;
            calendar.SelectedDate = date;
            calendar.DisplayDate = date;
        }

        public void SetStartDate(DateTime date)
        {
            calendar.DisplayDateStart = date;
        }

        public event Action<DateTime> SelectedDateChanged;
    }
}

/*
 * Shows one month as a grid of day buttons and tracks a selected date within it. CurrentDate picks
 * the month, and any change to it, to the AppointmentDates collection or a swap of that collection
 * rebuilds the buttons through RanderDays. The SelectedDate setter only moves the highlight
 * between buttons that already exist. Day clicks go through SetSelectedDate, which rebuilds the
 * grid, normalises the time of day and raises SelectedDateChanged. The month buttons change
 * CurrentDate first, then pick a date and raise CalendarDateChanged, while outside callers use
 * SetSelectedDateByOtherEvent or ResetSelectedDateWithoutEvent, neither of which raises
 * SelectedDateChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SydaTia.Controls
{
    /// <summary>
    /// MeetingCalendar.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingCalendar : UserControl
    {
        public MeetingCalendar()
        {
            BizDebugger.Instance.Debug("Start init MeetingCalendar");
            InitializeComponent();
            // SetCurrentValue sets both dates to the present moment without replacing any binding
            // on them. SelectedDate is set before the rebuild so that the rebuild can highlight
            // today.
            SetCurrentValue(SelectedDateProperty, DateTime.Now);
            SetCurrentValue(CurrentDateProperty, DateTime.Now);
            RanderDays();
        }

        /// <summary>
        /// Rebuilds the day buttons for CurrentDate's month, giving each day a Button tagged with
        /// its midnight date. Buttons start in row 1 at column DayOfWeek + 1 and move one row down
        /// after each Saturday, so row 0 and column 0 stay free for the grid's other children.
        /// Example: if the 1st is a Wednesday it goes to row 1, column 4, and after Saturday the
        /// 4th, Sunday the 5th lands in row 2, column 1.
        /// </summary>
        private void RanderDays()
        {
            DateTime day = new DateTime(CurrentDate.Year, CurrentDate.Month, 1);
            int rowIndex = 1;
            int columnIndex = (int)day.DayOfWeek;
            // Walks backwards so that RemoveAt does not shift children not yet visited; only
            // Buttons are removed, and other children of the grid stay.
            for (var i = calendarItemContainer.Children.Count - 1; i >= 0; i--)
            {
                if (calendarItemContainer.Children[i] is Button)
                    calendarItemContainer.Children.RemoveAt(i);
            }

            // The previous-month button is hidden while the real current month is shown, so
            // navigation cannot reach earlier months.
            if (day.Year == DateTime.Now.Year && day.Month == DateTime.Now.Month)
            {
                this.subMonthBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.subMonthBtn.Visibility = Visibility.Visible;
            }

            // Stops at the month's end or when the grid runs out of rows, so a month spanning six
            // weeks needs six rows after row 0 for its last days to be drawn.
            while (day.Year == CurrentDate.Year && day.Month == CurrentDate.Month && rowIndex < calendarItemContainer.RowDefinitions.Count)
            {
                var btnItem = new Button();
                btnItem.Tag = day.Date;
                // DataContext carries a Visibility that is Visible only for today or later days
                // listed in AppointmentDates. Contains compares whole DateTime values, so only
                // entries at midnight match.
                if (AppointmentDates.Contains(day.Date) && day.Date >= DateTime.Now.Date)
                {
                    btnItem.DataContext = Visibility.Visible;
                }
                else
                {
                    btnItem.DataContext = Visibility.Collapsed;
                }
                btnItem.Style = this.Resources["CalendarItemWithStatusStyle"] as Style;
                if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
                {
                    btnItem.Foreground = new SolidColorBrush(Color.FromArgb(255, 177, 177, 177));
                }
                // Only today's button keeps the border from the style; other days start without
                // one.
                if (day.Date != DateTime.Now.Date)
                {
                    btnItem.BorderBrush = null;
                }
                // The button for the current SelectedDate becomes selectedItem and gets the
                // selection border, so the highlight survives a rebuild.
                if (day.Date == SelectedDate.Date)
                {
                    this.selectedItem = btnItem;
                    this.selectedItem.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 0, 97, 228));
                }
                btnItem.Content = day.Day.ToString();

                if (day.Date < DateTime.Now.Date)
                {
                    btnItem.IsEnabled = false;
                }
                this.calendarItemContainer.Children.Add(btnItem);
                Grid.SetColumn(btnItem, columnIndex + 1);
                Grid.SetRow(btnItem, rowIndex);
                if (day.DayOfWeek == DayOfWeek.Saturday)
                {
                    rowIndex++;
                }

                day = day.AddDays(1);
                columnIndex = (int)day.DayOfWeek;
            }
        }

        public DateTime CurrentDate
        {
            get { return (DateTime)GetValue(CurrentDateProperty); }
            set
            {
                SetValue(CurrentDateProperty, value);
            }
        }

        /// <summary>
        /// The button that currently shows the selection border. After a rebuild into a month
        /// without the selected date, it can still refer to a button that is no longer in the grid.
        /// </summary>
        private Button selectedItem
        {
            get;
            set;
        }

        /// <summary>
        /// WPF bindings and styles write the dependency property directly and skip this setter, so
        /// the highlight below moves only when code assigns SelectedDate.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            set
            {
                DateTime oldDate = this.SelectedDate;
                SetValue(SelectedDateProperty, value);

                // Finds the button whose tagged day equals the new date. The previous selection
                // gets today's border brush back, or no border, and the match gets the selection
                // border. If the shown month has no button for the date, the highlight stays where
                // it was.
                foreach (var item in calendarItemContainer.Children)
                {
                    if (item is Button)
                    {
                        var btnItem = item as Button;
                        if (btnItem.Tag is DateTime)
                        {
                            var itemDate = (DateTime)btnItem.Tag;
                            if (value.Date == itemDate.Date)
                            {
                                if (this.selectedItem != null)
                                {
                                    var date = (DateTime)this.selectedItem.Tag;
                                    if (date.Date == DateTime.Now.Date)
                                    {
                                        this.selectedItem.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 177, 177, 177));
                                    }
                                    else
                                    {
                                        this.selectedItem.BorderBrush = null;
                                    }
                                }
                                this.selectedItem = btnItem;
                                this.selectedItem.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 0, 97, 228));
                                break;
                            }
                        }
                    }
                }

                this.OnPropertyChanged(new DependencyPropertyChangedEventArgs(SelectedDateProperty, oldDate, value));
            }
        }
        /// <summary>
        /// Handles clicks bubbling up from any day button in the grid; clicking the day already
        /// selected does nothing.
        /// </summary>
        private void calendarItemContainer_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Button)
            {
                var button = e.OriginalSource as Button;
                if (button.Tag is DateTime)
                {
                    var theDate = (DateTime)button.Tag;
                    if (SelectedDate.Date != theDate.Date)
                    {
                        this.SetSelectedDate(theDate);
                    }
                }
            }
        }

        public void SetSelectedDate(DateTime date)
        {
            // Past dates are moved to today at midnight.
            if (date.Date < DateTime.Now.Date)
            {
                date = DateTime.Now.Date;
            }
            RanderDays();          
            // Because withEvent is false, CalendarDateChangedByOther is not raised, and the event
            // below receives SelectedDate after its time was normalised. Example: today's button
            // passes its midnight Tag, and a date that is today keeps its own hour and minute, so
            // the selection becomes today at 00:00.
            SetSelectedDateByOtherEvent(date, false);

            if (this.SelectedDateChanged != null)
            {
                this.SelectedDateChanged(this.SelectedDate);
            }
        }

        /// <summary>
        /// Switches the shown month when needed, then sets the time of day. A date that is today
        /// keeps its hour and minute with the seconds dropped, the day already selected keeps the
        /// full value, and any other day becomes 08:00. Example: with 2 March 10:30 selected,
        /// passing 5 March 14:00 gives 5 March 08:00, while passing 2 March 14:00 keeps 14:00.
        /// </summary>
        public void SetSelectedDateByOtherEvent(DateTime date, bool withEvent = true)
        {
            // Captured before any assignment, so the same-day test below compares against the
            // selection as it was on entry.
            DateTime previousDate = this.SelectedDate;
            if (date.Year != this.CurrentDate.Year || date.Month != this.CurrentDate.Month)
            {
                // Setting CurrentDate rebuilds the grid through its change callback, so the
                // SelectedDate assignment after it can find the new month's button.
                this.CurrentDate = date;
                if (withEvent && this.CalendarDateChangedByOther != null)
                {
                    this.CalendarDateChangedByOther();
                }
                this.SelectedDate = date;
            }

            if (date.Date == DateTime.Now.Date)
            {
                SelectedDate = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
                return;
            }

            if (date.Date == previousDate.Date)
            {
                SelectedDate = date;
                return;
            }
            SelectedDate = new DateTime(date.Year, date.Month, date.Day, 8, 0, 0);
        }

        /// <summary>
        /// Sets SelectedDate without raising SelectedDateChanged and without changing the shown
        /// month. Today becomes the present hour and minute, ignoring the date's own time, and any
        /// other day becomes 08:00.
        /// </summary>
        public void ResetSelectedDateWithoutEvent(DateTime date)
        {
            if (date.Date == DateTime.Now.Date)
            {
                //如果选中的是今天，则显示当前时间
                var now = DateTime.Now;
                this.SelectedDate = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                return;
            }
            this.SelectedDate = new DateTime(date.Year, date.Month, date.Day, 8, 0, 0);
        }

        public ObservableCollection<DateTime> AppointmentDates
        {
            get { return (ObservableCollection<DateTime>)GetValue(AppointmentDatesProperty); }
            set
            {
                SetValue(AppointmentDatesProperty, value);
            }
        }

        private static void OnCurrentDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MeetingCalendar)d).RanderDays();
        }

        /// <summary>
        /// Moves the CollectionChanged handler from the old collection to the new one, so edits to
        /// a replaced collection no longer rebuild this calendar, and then rebuilds for the new
        /// set.
        /// </summary>
        private static void OnAppointmentDatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var calendar = (MeetingCalendar)d;
            if (e.OldValue != null)
            {
                ((ObservableCollection<DateTime>)e.OldValue).CollectionChanged -= calendar.AppointmentDates_CollectionChanged;
            }
            if (e.NewValue != null)
            {
                ((ObservableCollection<DateTime>)e.NewValue).CollectionChanged += calendar.AppointmentDates_CollectionChanged;
            }
            calendar.RanderDays();
        }

        private void AppointmentDates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RanderDays();
        }

        private void subMonthBtn_Click(object sender, RoutedEventArgs e)
        {
            #region 当前显示月份减一

            // The CurrentDate callback rebuilds the grid before RanderNewMonth picks a date.
            // AddMonths falls back to the month's last day when needed (31 March minus one month
            // is the end of February), and only the year and month matter here.
            this.CurrentDate = this.CurrentDate.Date.AddMonths(-1);
            this.RanderNewMonth();

            #endregion

            if (this.CalendarDateChanged != null)
            {
                this.CalendarDateChanged();
            }
        }

        /// <summary>
        /// After a month change, the real current month selects now and any other month selects its
        /// first day, which becomes 08:00 unless that day was already selected. Because CurrentDate
        /// already matches, CalendarDateChangedByOther is not raised from here.
        /// </summary>
        private void RanderNewMonth()
        {
            if (this.CurrentDate.Year == DateTime.Now.Year && this.CurrentDate.Month == DateTime.Now.Month)
            {
                this.SetSelectedDateByOtherEvent(DateTime.Now);
            }
            else
            {
                this.SetSelectedDateByOtherEvent(new DateTime(this.CurrentDate.Date.Year, this.CurrentDate.Date.Month, 1));
            }
        }

        private void addMonthBtn_Click(object sender, RoutedEventArgs e)
        {
            #region 当前显示月份加1

            this.CurrentDate = this.CurrentDate.Date.AddMonths(1);
            this.RanderNewMonth();

            #endregion

            if (this.CalendarDateChanged != null)
            {
                this.CalendarDateChanged();
            }
        }

        /// <summary>
        /// Raised only by SetSelectedDate, with the normalised date.
        /// </summary>
        public event Action<DateTime> SelectedDateChanged;

        public event Action CalendarDateChanged;

        /// <summary>
        /// Raised when SetSelectedDateByOtherEvent switches the month with withEvent set to true.
        /// </summary>
        public event Action CalendarDateChangedByOther;

        /// <summary>
        /// Defaults that use DateTime.Now are taken once, when the type is initialised; the
        /// constructor replaces them.
        /// </summary>
        public static readonly DependencyProperty CurrentDateProperty = DependencyProperty.Register("CurrentDate", typeof(DateTime), typeof(MeetingCalendar), new PropertyMetadata(DateTime.Now, OnCurrentDateChanged));

        /// <summary>
        /// SelectedDate has no change callback, so highlighting is done only in its CLR setter.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime), typeof(MeetingCalendar), new PropertyMetadata(DateTime.Now));
        /// <summary>
        /// The default collection in the metadata is one instance, shared by every MeetingCalendar
        /// that never gets its own.
        /// </summary>
        public static readonly DependencyProperty AppointmentDatesProperty = DependencyProperty.Register("AppointmentDates", typeof(ObservableCollection<DateTime>), typeof(MeetingCalendar), new PropertyMetadata(new ObservableCollection<DateTime>(), OnAppointmentDatesChanged));
    }
}

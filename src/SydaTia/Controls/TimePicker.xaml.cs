/*
 * Code-behind for a WPF control that shows a strip of 15-minute time blocks, lets the user pick a
 * contiguous period by clicking, and reports that period through events. GenerateTimes builds
 * _TimeBlockList from the quarters of the two days before startDate, startDate and the day after,
 * skipping any quarter earlier than the current time. Setting StartTime then takes a 33-block
 * window from that list, rebuilds the date header grid and assigns the window to DisplayTimeList,
 * whose setter pads it with hidden blocks and stamps appointment statuses and tips onto it. Clicks
 * and SetSelectStartTime fill _SelectionPeriod with one or two block start times.
 * UpdateSelectionStatus marks the blocks between them, re-runs the StartTime setter to refresh the
 * view, and raises the change or cleared events. The TimeBlock objects are shared between
 * _TimeBlockList and each display collection, so a status set through one shows in the other.
 */
using SydaTia.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace SydaTia.Controls
{
    /// <summary>
    /// TimePicker.xaml 的交互逻辑
    /// </summary>
    public partial class TimePicker : UserControl
    {
        // Now the display list's begin time is current date time.
        private TimePickerMode _Mode;
        /// <summary>
        /// Backing value for StartTime; the setter compares against it to decide whether the date
        /// header must be rebuilt.
        /// </summary>
        private DateTime _StartTime;
        /// <summary>
        /// Every generated quarter block in time order; both the displayed window and the selection
        /// highlighting work on these objects.
        /// </summary>
        private List<TimeBlock> _TimeBlockList = new List<TimeBlock>();
        private const int BEFORE_DAYS = 2;
        private const int AFTER_DAYS = 1;
        /// <summary>
        /// Width of the visible window in hours; addDayBtn_Click clamps StartTime so a full window
        /// of this length still fits before the last block.
        /// </summary>
        private const int TOTAL_DISPLAY_HOURS = 8;

        /// <summary>
        /// Start times of the first and last selected blocks, not necessarily in order until
        /// sorted; the selected period ends 15 minutes after the later entry.
        /// </summary>
        private List<DateTime> _SelectionPeriod = new List<DateTime>();

        public TimePicker()
        {
            BizDebugger.Instance.Debug("Start init TimePicker");
            InitializeComponent();
            // Must follow InitializeComponent, because GenerateTimes sets StartTime, whose setter
            // writes into the dateList and timeList elements.
            GenerateTimes(DateTime.Now);
        }

        /// <summary>
        /// 以当前时间为准，生成时间列表，每15分钟一个项目。
        /// </summary>
        public void GenerateTimes(DateTime startDate, bool clearData = true)
        {
            // Passing false keeps the current selection so it can be re-applied to the freshly
            // built blocks; the same flag also suppresses the selection events at the end.
            if (clearData)
            {
                _SelectionPeriod.Clear();
            }
            
            // Blocks are rebuilt as new objects, so statuses set on the old ones (Disabled,
            // Selection, Occupied) are dropped.
            _TimeBlockList.Clear();
            var day = startDate.Date;
            // 往前2天
            for (int i = BEFORE_DAYS; i > 0; i--)
            {
                // Only quarters at or after the current time are kept, so these earlier days
                // contribute blocks only when startDate falls on a later calendar date than today.
                day = startDate.AddDays(-1 * i);
                GenerateTimeBlock(day);
            }

            // 往后1天
            day = startDate.Date;
            // Covers startDate's own date and the following date, at most 2 × 96 quarters.
            for (int i = 0; i < 2; i++)
            {
                day = startDate.AddDays(i);
                GenerateTimeBlock(day);
            }

            // Set Start time
            StartTime = startDate;
            // With clearData true the selection is empty here, so this resets highlighting and
            // raises SelectedTimeBlockCleared; with false it re-marks the kept selection without
            // events.
            UpdateSelectionStatus(clearData);
        }

        /// <summary>
        /// Appends the 96 quarters of day's calendar date (00:00 to 23:45), skipping any earlier
        /// than the current time; DisplayText holds the hour only on the :00 quarter. Example: at
        /// 14:07 the first block added is 14:15 with empty text, then 14:30, 14:45, and 15:00
        /// labeled "15".
        /// </summary>
        private void GenerateTimeBlock(DateTime day)
        {
            TimeBlock timeBlock = null;
            for (int i = 0; i < 24; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (new DateTime(day.Year, day.Month, day.Day, i, j * 15, 0) >= DateTime.Now)
                    {
                        timeBlock = new TimeBlock()
                        {
                            DisplayText = j == 0 ? i.ToString() : "",
                            Status = AppointmentTypeEnum.None,
                            Time = new DateTime(day.Year, day.Month, day.Day, i, j * 15, 0)
                        };

                        _TimeBlockList.Add(timeBlock);
                    }
                }
            }
        }

        /// <summary>
        /// Appends the 00:00 and 00:15 blocks of the day after the list's last block, labeling the
        /// first "0"; an empty list is left unchanged. Example: a last block at 23:45 on day D adds
        /// D+1 00:00 and D+1 00:15.
        /// </summary>
        private void AppendAdditionaliQuarter(List<TimeBlock> list)
        {
            // 追加2个出来
            if (!list.Any())
            {
                return;
            }

            var tomrrow = list.Last().Time.AddDays(1);
            for (int i = 0; i < 2; i++)
            {
                var last = new TimeBlock()
                {
                    DisplayText = i == 0 ? "0" : "",
                    Status = AppointmentTypeEnum.None,
                    Time = new DateTime(tomrrow.Year, tomrrow.Month, tomrrow.Day, 0, i * 15, 0)
                };
                list.Add(last);
            }
        }

        /// <summary>
        /// Stamps appointment status and tip onto the blocks currently displayed with the same
        /// half-open rule as the DisplayTimeList setter. Example: an appointment 10:00–11:00 marks
        /// 10:00, 10:15, 10:30 and 10:45 but not 11:00. Statuses are only set here, never reset.
        /// </summary>
        public void RefreshTimePicker()
        {
            foreach (var appoint in AppointmentList)
            {
                var quarters = DisplayTimeList.Where(v => v.Time >= appoint.StartTime && v.Time < appoint.EndTime);
                AppointmentTypeEnum status = AppointmentTypeEnum.Occupied;
                if (appoint.IsMe)
                {
                    status = AppointmentTypeEnum.OccupiedByMe;
                }

                foreach (var q in quarters)
                {
                    q.Status = status;
                    // The tip shows the appointment's time range, conference name and host on
                    // three lines.
                    q.Tip = appoint.StartTime.ToString("HH:mm") + " - " + appoint.EndTime.ToString("HH:mm") + Environment.NewLine + appoint.ConfName + Environment.NewLine + appoint.HostName;
                }
            }
        }

        /// <summary>
        /// WPF bindings and SetValue bypass a dependency property's CLR setter, so the padding and
        /// appointment mapping below run only when code assigns this property directly.
        /// </summary>
        public ObservableCollection<TimeBlock> DisplayTimeList
        {
            get { return (ObservableCollection<TimeBlock>)GetValue(DisplayTimeListProperty); }
            set 
            {
                SetValue(DisplayTimeListProperty, value);
                // do the mapping between timeList and appointmentList
                if (value.Count(tb => tb.BlockVisibility == Visibility.Hidden) < 2)
                {
                    // Adds a hidden leading block unless two hidden blocks already exist; a fresh
                    // window gets one here and one at the end, so reassigning the same collection
                    // finds two and adds none.
                    value.Insert(0, new TimeBlock() { BlockVisibility = Visibility.Hidden, Status = AppointmentTypeEnum.None });
                }

                foreach (var appoint in AppointmentList)
                {
                    // Half-open match: blocks from the appointment start up to, but not including,
                    // its end.
                    var quarters = value.Where(v => v.Time >= appoint.StartTime && v.Time < appoint.EndTime);
                    AppointmentTypeEnum status = AppointmentTypeEnum.Occupied;
                    if (appoint.IsMe)
                    {
                        status = AppointmentTypeEnum.OccupiedByMe;
                    }

                    foreach (var q in quarters)
                    {
                        q.Status = status;
                        q.Tip = appoint.StartTime.ToString("HH:mm") + " - " + appoint.EndTime.ToString("HH:mm") + Environment.NewLine + appoint.ConfName + Environment.NewLine + appoint.HostName;
                    }
                }

                if (value.Count(tb => tb.BlockVisibility == Visibility.Hidden) < 2)
                {
                    // Trailing hidden padding block; the count check keeps repeated assignments
                    // from adding more.
                    value.Add(new TimeBlock() { BlockVisibility = Visibility.Hidden });
                }

                // Hands the padded, status-stamped collection to the timeList element as its
                // DataContext.
                timeList.DataContext = value;
            }
        }

        /// <summary>
        /// Read on every DisplayTimeList assignment and by the selection logic, so changes to it
        /// show on blocks only after the next assignment or RefreshStatus.
        /// </summary>
        public ObservableCollection<Appointment> AppointmentList
        {
            get { return (ObservableCollection<Appointment>)GetValue(AppointmentListProperty); }
            set { SetValue(AppointmentListProperty, value); }
        }

        public TimePickerMode Mode
        {
            get { return _Mode; }
            set
            {
                _Mode = value;
            }
        }
        public static readonly DependencyProperty DisplayTimeListProperty =
            DependencyProperty.Register("DisplayTimeList", typeof(ObservableCollection<TimeBlock>), typeof(TimePicker), new PropertyMetadata(new ObservableCollection<TimeBlock>()));

        /// <summary>
        /// Registered with an empty collection as default, so loops over AppointmentList run zero
        /// times before appointments are assigned.
        /// </summary>
        public static readonly DependencyProperty AppointmentListProperty = DependencyProperty.Register("AppointmentList", typeof(ObservableCollection<Appointment>), typeof(TimePicker), new PropertyMetadata(new ObservableCollection<Appointment>()));

        /// <summary>
        /// Setting this moves the visible window: DisplayTimeList is always rebuilt, the date
        /// header only when the value differs, which is why UpdateSelectionStatus assigns StartTime
        /// to itself as a refresh.
        /// </summary>
        public DateTime StartTime
        {
            get { return _StartTime; }
            set
            {
                // Self-assignment leaves this false and skips the header rebuild.
                bool startTimeChanged = _StartTime != value;
                _StartTime = value;

                // The start time must bigger than now.
                var times = _TimeBlockList.Where(tb => tb.Time >= value).Take(33);

                if (startTimeChanged)
                {
                    // Header columns are rebuilt one per displayed block so date labels line up
                    // with the blocks.
                    dateList.ColumnDefinitions.Clear();
                    dateList.Children.Clear();
                }

                int iIndex = 0;
                // times is a deferred query for the first 33 blocks at or after value, 32 quarter
                // intervals or 8 hours; it is enumerated here and again for DisplayTimeList,
                // yielding the same block objects both times.
                foreach (var t in times)
                {
                    // Blocks whose time has passed since generation become Disabled, so their
                    // clicks are ignored.
                    if (t.Time < DateTime.Now)
                    {
                        t.Status = AppointmentTypeEnum.Disabled;
                    }

                    if (startTimeChanged)
                    {
                        dateList.ColumnDefinitions.Add(new ColumnDefinition());
                        // The first column gets a 3-column date label unless it is 23:30 or 23:45,
                        // where the label would run into the midnight column, which always gets
                        // its own. Example: a window starting at 23:30 shows no label until 00:00,
                        // labeled with the next day.
                        if ((iIndex == 0 && (t.Time.Hour != 23 || (t.Time.Hour == 23 && t.Time.Minute <= 15))) || ( t.Time.Hour == 0 && t.Time.Minute == 0 ))
                        {
                            TextBlock tb = new TextBlock();
                            tb.Text = t.Time.ToString("M.d");
                            tb.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                            dateList.Children.Add(tb);
                            Grid.SetColumn(tb, iIndex);
                            Grid.SetColumnSpan(tb, 3);
                        }
                        // iIndex advances only while the header is rebuilt, where it is the grid
                        // column of t.
                        iIndex++;
                    }
                }

                // A new collection each time, so padding blocks added by the DisplayTimeList
                // setter never enter _TimeBlockList.
                DisplayTimeList = new ObservableCollection<TimeBlock>(times);
            }
        }

        /// <summary>
        /// Replacing the list re-applies highlighting and raises the selection events.
        /// </summary>
        public List<DateTime> SelectionPeriod
        {
            get { return _SelectionPeriod; }
            set
            {
                _SelectionPeriod = value;
                UpdateSelectionStatus();
            }
        }

        /// <summary>
        /// With no selection the block becomes the single selected block; with one it becomes the
        /// other end, clamped past appointments lying wholly inside the span. With two, a block
        /// before the range replaces the start and one after replaces the end; one inside changes
        /// nothing. Example: selection 10:00 and 11:00, click 9:00: 10:00 is removed and the
        /// recursive call pairs 9:00 with 11:00.
        /// </summary>
        public void AddSelectionPeriodTime(DateTime blockTime, bool updateUI = true)
        {
            BizDebugger.Instance.Debug("Enter into AddSelectionPeriodTime");

            if (_SelectionPeriod.Count >= 2)
            {
                // Sorting makes First and Last the range start and end before comparing.
                _SelectionPeriod.Sort();
                if (blockTime < _SelectionPeriod.First())
                {
                    _SelectionPeriod.Remove(_SelectionPeriod.First());
                    BizDebugger.Instance.Debug("AddSelectionPeriodTime 1.0:" + blockTime.ToString("HH:mm"));
                    // updateUI false so the view is refreshed once, by this outer call, after the
                    // count is back to two.
                    AddSelectionPeriodTime(blockTime, false);
                }
                else if (blockTime > _SelectionPeriod.Last())
                {
                    _SelectionPeriod.Remove(_SelectionPeriod.Last());
                    BizDebugger.Instance.Debug("AddSelectionPeriodTime 1.1:" + blockTime.ToString("HH:mm"));
                    AddSelectionPeriodTime(blockTime, false);
                }
            }

            if (_SelectionPeriod.Count == 0)
            {
                // we did select the first item
                _SelectionPeriod.Add(blockTime);
                BizDebugger.Instance.Debug("AddSelectionPeriodTime 1.2:" + blockTime.ToString("HH:mm"));
            }
            else if (_SelectionPeriod.Count == 1)
            {
                BizDebugger.Instance.Debug("AddSelectionPeriodTime 1.3:" + blockTime.ToString("HH:mm"));
                // we select the second item, then get the final time
                DateTime firstBlockTime = _SelectionPeriod[0];
                var time = blockTime;
                // Clicked at or before the first block: the new start is pushed past the
                // latest-ending appointment inside the span. Example: first 12:00, click 9:00,
                // appointment 10:00–11:00 gives 11:00, so the period runs 11:00–12:15.
                if (firstBlockTime >= blockTime)
                {
                    BizDebugger.Instance.Debug("AddSelectionPeriodTime 1.4:");
                    // Only appointments fully inside the span match; one straddling either end is
                    // not found.
                    var overlaps = AppointmentList.Where(a => a.EndTime <= firstBlockTime && a.StartTime >= blockTime) ;

                    if (overlaps.Any())
                    {
                        overlaps = overlaps.OrderBy(a => a.EndTime);
                        // An appointment's EndTime is the first free block after it, so it serves
                        // directly as a range start.
                        time = overlaps.Last().EndTime;
                        BizDebugger.Instance.Debug("AddSelectionPeriodTime 1.5:");
                    }
                }
                else
                {
                    // Clicked after the first block: the end is pulled back before the earliest
                    // appointment inside the span. Example: first 9:00, click 12:00, appointment
                    // 10:00–11:00 gives 9:45, so the period runs 9:00–10:00.
                    var overlaps = AppointmentList.Where(a => a.EndTime <= blockTime && a.StartTime >= firstBlockTime);
                    BizDebugger.Instance.Debug("AddSelectionPeriodTime 1.6:");

                    if (overlaps.Any())
                    {
                        overlaps = overlaps.OrderBy(a => a.StartTime);
                        // Minus 15 because entries are block start times: the last free block
                        // before a 10:00 appointment starts at 9:45.
                        time = overlaps.First().StartTime.AddMinutes(-15);
                        BizDebugger.Instance.Debug("AddSelectionPeriodTime 1.7:");
                    }
                }

                // Entries are left unsorted here; UpdateSelectionStatus sorts before reading them.
                _SelectionPeriod.Add(time);
                BizDebugger.Instance.Debug("End into AddSelectionPeriodTime: " + time.ToString("HH:mm"));
            }
            
            if (updateUI)
            {
                BizDebugger.Instance.Debug("AddSelectionPeriodTime 1.8:");
                UpdateSelectionStatus();
            }
        }

        /// <summary>
        /// withEvent false still resets highlighting and the view but raises no
        /// SelectedTimeBlockCleared.
        /// </summary>
        public void ClearSelectionPeriod(bool withEvent = true)
        {
            _SelectionPeriod.Clear();
            UpdateSelectionStatus(withEvent);
        }

        /// <summary>
        /// One entry marks a single block (start to start + 15); two or more mark every block
        /// between the sorted first two entries inclusive; none resets all Selection blocks to
        /// None. In the first two cases blocks outside the new range keep the status they had.
        /// </summary>
        public void UpdateSelectionStatus(bool withEvent = true )
        {
            BizDebugger.Instance.Debug("Enter into UpdateSelectionStatus");

            if (_SelectionPeriod.Any())
            {
                BizDebugger.Instance.Debug("UpdateSelectionStatus - 1");
                if (_SelectionPeriod.Count == 1)
                {
                    BizDebugger.Instance.Debug("UpdateSelectionStatus - 2");

                    // The selected time may have no block, since past quarters are not generated;
                    // then nothing is highlighted but the events still fire.
                    if (_TimeBlockList.Any(tb => tb.Time == _SelectionPeriod.First()))
                    {
                        BizDebugger.Instance.Debug("UpdateSelectionStatus - 3");
                        var timeBlock = _TimeBlockList.First(tb => tb.Time == _SelectionPeriod.First());
                        timeBlock.Status = AppointmentTypeEnum.Selection;
                        timeBlock.Tip = _SelectionPeriod.First().ToString("HH:mm") + " - " + _SelectionPeriod.First().AddMinutes(15).ToString("HH:mm");
                    }

                    BizDebugger.Instance.Debug("UpdateSelectionStatus - 4");
                    // Self-assignment rebuilds DisplayTimeList without touching the date header,
                    // so the view picks up the new statuses and re-applies appointment statuses.
                    StartTime = StartTime;
                    BizDebugger.Instance.Debug("UpdateSelectionStatus - 5");
                    if (withEvent && SelectedTimeBlockChanged != null)
                    {
                        if (_SelectionPeriod.Count < 1)
                        {
                            return;
                        }
                        BizDebugger.Instance.Debug("1 - SelectedTimeBlockChanged");
                        SelectedTimeBlockChanged(_SelectionPeriod[0], _SelectionPeriod[0].AddMinutes(15));
                    }

                    if (withEvent && SelectedTimeBlockChangedWithSender != null)
                    {
                        if (_SelectionPeriod.Count < 1)
                        {
                            return;
                        }
                        BizDebugger.Instance.Debug("2 - SelectedTimeBlockChanged");
                        SelectedTimeBlockChangedWithSender(_SelectionPeriod[0], _SelectionPeriod[0].AddMinutes(15), this);
                    }
                }
                else
                {
                    BizDebugger.Instance.Debug("UpdateSelectionStatus - 6");
                    if (_SelectionPeriod.Count == 0)
                    {
                        return;
                    }

                    BizDebugger.Instance.Debug("UpdateSelectionStatus - 7");
                    _SelectionPeriod.Sort();
                    // Inclusive on both ends because the second entry is the start of the last
                    // selected block.
                    var times = _TimeBlockList.Where(tb => tb.Time >= _SelectionPeriod[0] && tb.Time <= _SelectionPeriod[1] );

                    BizDebugger.Instance.Debug("UpdateSelectionStatus - 8");
                    foreach (var tb in times)
                    {
                        tb.Status = AppointmentTypeEnum.Selection;
                        // Example: entries 9:00 and 10:15 give the tip "09:00 - 10:30".
                        tb.Tip = _SelectionPeriod.First().ToString("HH:mm") + " - " + _SelectionPeriod.Last().AddMinutes(15).ToString("HH:mm");
                    }

                    BizDebugger.Instance.Debug("UpdateSelectionStatus - 9");
                    StartTime = StartTime;
                    BizDebugger.Instance.Debug("UpdateSelectionStatus - 10");
                    if (withEvent && SelectedTimeBlockChanged != null)
                    {
                        if (_SelectionPeriod.Count < 2)
                        {
                            return;
                        }
                        BizDebugger.Instance.Debug("3 - SelectedTimeBlockChanged");
                        // The end is one quarter past the last block's start, matching the tip.
                        SelectedTimeBlockChanged(_SelectionPeriod[0], _SelectionPeriod[1].AddMinutes(15));
                    }

                    if (withEvent && SelectedTimeBlockChangedWithSender != null)
                    {
                        if (_SelectionPeriod.Count < 1)
                        {
                            return;
                        }
                        BizDebugger.Instance.Debug("4 - SelectedTimeBlockChanged");
                        SelectedTimeBlockChangedWithSender(_SelectionPeriod[0], _SelectionPeriod[1].AddMinutes(15), this);
                    }
                }
            }
            else
            {
                BizDebugger.Instance.Debug("UpdateSelectionStatus - 11");
                // All generated blocks, not only displayed ones, lose their Selection status and
                // tip.
                var selectTimeBlocks = _TimeBlockList.Where(tb => tb.Status == AppointmentTypeEnum.Selection);
                foreach (var tb in selectTimeBlocks)
                {
                    tb.Status = AppointmentTypeEnum.None;
                    tb.Tip = null;
                }
                BizDebugger.Instance.Debug("UpdateSelectionStatus - 12");
                StartTime = StartTime;

                if (withEvent && SelectedTimeBlockCleared != null)
                {
                    BizDebugger.Instance.Debug("UpdateSelectionStatus - 13");
                    SelectedTimeBlockCleared();
                }
                BizDebugger.Instance.Debug("UpdateSelectionStatus - 14");
            }

            BizDebugger.Instance.Debug("Exit from UpdateSelectionStatus");
        }

        #region UI Eregion

        /// <summary>
        /// Only a visible button named timeBlockButton whose TimeBlock lies in the future is acted
        /// on.
        /// </summary>
        private void TimeBlockClick(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)e.OriginalSource;

            if (btn.Name == "timeBlockButton" && btn.Visibility == Visibility.Visible)
            {
                if ( btn.Tag != null && ((TimeBlock)btn.Tag).Time > DateTime.Now )
                {
                    TimeBlock block = btn.Tag as TimeBlock;
                    BizDebugger.Instance.Debug("Block clicked: " + block.Time.ToString("HH:mm"));

                    if (block != null)
                    {
                        // Occupied, own and disabled blocks ignore clicks; clicking any selected
                        // block clears the whole selection; only free blocks extend it.
                        switch (block.Status)
                        {
                            case AppointmentTypeEnum.Occupied:
                            case AppointmentTypeEnum.OccupiedByMe:
                            case AppointmentTypeEnum.Disabled:
                                return;
                            case AppointmentTypeEnum.Selection:
                                ClearSelectionPeriod();
                                return;
                            case AppointmentTypeEnum.None:
                                break;
                            default:
                                return;
                        }

                        AddSelectionPeriodTime(block.Time);
                    }
                }

            }
        }

        /// <summary>
        /// Moves the window one hour later, then clamps the start to eight hours before the last
        /// block so a full window remains. Example: a last block at 23:45 caps the start at 15:45
        /// that day.
        /// </summary>
        private void addDayBtn_Click(object sender, RoutedEventArgs e)
        {
            StartTime = StartTime.AddHours(1);

            // If the Start time's block is the last item in the block list, then set the end of the list as the first.
            if ( StartTime > _TimeBlockList.Last().Time.AddHours(-TOTAL_DISPLAY_HOURS) )
            {
                StartTime = _TimeBlockList.Last().Time.AddHours(-TOTAL_DISPLAY_HOURS);
            }
        }

        /// <summary>
        /// Moves one hour earlier, clamped to the first block strictly after the current time.
        /// </summary>
        private void subDayBtn_Click(object sender, RoutedEventArgs e)
        {
            StartTime = StartTime.AddHours(-1);

            if (StartTime < _TimeBlockList.First( tb => tb.Time > DateTime.Now).Time)
            {
                StartTime = _TimeBlockList.First( tb => tb.Time > DateTime.Now).Time;
            }
        }

        #endregion

        /// <summary>
        /// Clears the current selection without events first, so every early return leaves nothing
        /// selected. Returns BeforeNow for a past start, None without selecting for a zero
        /// duration, Occupied on a conflict, and None after selecting the period.
        /// </summary>
        public InvalidTimeBlockEnum SetSelectStartTime(DateTime startTime, int hours, int mins, string meetingNumber)
        {
            ClearSelectionPeriod(false);

            if ( startTime < DateTime.Now)
            {
                return InvalidTimeBlockEnum.BeforeNow;
            }

            if ( hours ==0 && mins ==0)
            {
                return InvalidTimeBlockEnum.None;
            }

            // 然后判断Block是否空闲
            List<Appointment> appointments;
            var endTime = startTime.AddHours(hours).AddMinutes(mins);

            // An appointment conflicts if it starts in [start, end), ends in (start, end], or
            // contains the whole period. Example: a 9:00–10:00 request clashes with 9:30–11:00 but
            // not with 10:00–11:00.
            appointments = AppointmentList.Where(a => {
                if ((startTime <= a.StartTime) && (endTime > a.StartTime))
                {
                    return true;
                }

                if (endTime >= a.EndTime && startTime < a.EndTime)
                {
                    return true;
                }

                if (startTime >= a.StartTime && endTime <= a.EndTime)
                {
                    return true;
                }
                return false;
            }).ToList();

            // A single overlapping appointment is tolerated only when it carries the given
            // meetingNumber; a second overlap, or an empty meetingNumber, is a conflict.
            if (appointments.Count > 1 || (appointments.Count == 1 && string.IsNullOrEmpty(meetingNumber)))
            {
                return InvalidTimeBlockEnum.Occupied;
            }

            if (appointments.Count == 1 && !appointments.First().MeetingNumber.Equals(meetingNumber))
            {
                return InvalidTimeBlockEnum.Occupied;
            }

            _SelectionPeriod.Add(startTime);
            // Stored as the start of the last quarter. Example: 9:00 for 1 h 30 min stores 10:15,
            // and the event reports 9:00–10:30.
            _SelectionPeriod.Add(startTime.AddHours(hours).AddMinutes(mins).AddMinutes(-15));

            UpdateSelectionStatus();
            return InvalidTimeBlockEnum.None;
        }

        /// <summary>
        /// Arguments are the period start and its exclusive end, the last block plus 15 minutes.
        /// </summary>
        public event Action<DateTime, DateTime> SelectedTimeBlockChanged;
        /// <summary>
        /// Same values plus the picker that raised the event.
        /// </summary>
        public event Action<DateTime, DateTime, TimePicker> SelectedTimeBlockChangedWithSender;
        /// <summary>
        /// Raised when UpdateSelectionStatus runs with events on and the selection is empty.
        /// </summary>
        public event Action SelectedTimeBlockCleared;

        /// <summary>
        /// Reassigns the current collection so its setter re-applies appointment statuses; the two
        /// hidden blocks already present stop further padding.
        /// </summary>
        public void RefreshStatus()
        {
            DisplayTimeList = DisplayTimeList;
        }
        /// <summary>
        /// Outer ScrollViewer that receives this control's wheel scrolling; when null,
        /// Bd_MouseWheel does nothing.
        /// </summary>
        public ScrollViewer ParentScroll
        {
            get;
            set;
        }
        private void timeBlockButton_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        private void Bd_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (ParentScroll != null)
            {
                // Delta is positive when the wheel rolls away from the user, so subtracting it
                // scrolls the outer view up; one standard notch of 120 moves it 120 units.
                ParentScroll.ScrollToVerticalOffset(ParentScroll.VerticalOffset - e.Delta);
            }
        }
    }



}

/*
 * Shows the signed-in user's scheduled meetings for one calendar month and, below the calendar,
 * the meetings that touch the selected day. GetMeetingList fetches the month from the conference
 * service, turns each result into an Appointment in MyAppointment, marks the meeting days on the
 * calendar and then assigns SelectedDate, whose setter filters DisplayMyAppointment and toggles
 * the panels. Per-meeting buttons bubble one routed click into btnComtainer_Click, which
 * dispatches on the button's Name and reads the Appointment from the button's Tag. The control
 * expects its Tag to be the MainWindow before Init runs, because loading boxes, message boxes, the
 * edit form and the delete event all go through it.
 */
using SydaTia.Models.Response;
using SydaTia.Service;
using SydaTia.ViewModels;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// MyAppointmentControl.xaml 的交互逻辑
    /// </summary>
    public partial class MyAppointmentControl : UserControl, IControlBase
    {
        /// <summary>
        /// Set on the first Init so the delete-finished handler is attached once; without it every
        /// refresh would add another subscription and a single delete would reload the list several
        /// times.
        /// </summary>
        private bool attachedDelEvent;

        /// <summary>
        /// Only builds the visual tree; data is not loaded until Init is called, after Tag has been
        /// set to the MainWindow.
        /// </summary>
        public MyAppointmentControl()
        {
            BizDebugger.Instance.Debug("Start init MyAppointmentControl");

            InitializeComponent();
        }

        /// <summary>
        /// 删除会议后刷新列表
        /// </summary>
        private void MainWindow_DelAppointmentFinsihed()
        {
            // Raised by the MainWindow after a delete confirmed from this control, so the month is
            // re-fetched and the removed meeting disappears.
            Init();
        }

        // Using a DependencyProperty as the backing store for SelectedDate.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate", typeof(DateTime), typeof(MyAppointmentControl), new PropertyMetadata(DateTime.Now.Date, null));

        // Using a DependencyProperty as the backing store for MyAppointment.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MyAppointmentProperty =
            DependencyProperty.Register("MyAppointment", typeof(ObservableCollection<Appointment>), typeof(MyAppointmentControl), new PropertyMetadata(new ObservableCollection<Appointment>() { }));

        // Using a DependencyProperty as the backing store for DisplayMyAppointment.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DisplayMyAppointmentProperty =
            DependencyProperty.Register("DisplayMyAppointment", typeof(ObservableCollection<Appointment>), typeof(MyAppointmentControl), new PropertyMetadata(new ObservableCollection<Appointment>() { }));

        /// <summary>
        /// Dereferences Tag as MainWindow without a null check, so it must run only after Tag is
        /// set; the finally block hides the loading box even when the service call throws.
        /// </summary>
        private void GetMeetingList()
        {
            var mw = this.Tag as MainWindow;

            mw.ShowLoadingBox();

            try
            {
                // The query covers the whole month of the calendar's selected date, from the first
                // of that month to the first of the next, so each month change needs a new fetch.
                var start = new DateTime(meetingCalendar.SelectedDate.Year, meetingCalendar.SelectedDate.Month, 1);
                var end = start.AddMonths(1);
                var list = App.ConferenceService.GetConfsByLoginNameAndTime(start, end, true);

                // Sorted ascending by start time so the list, and every filtered view built from
                // it later, shows meetings in chronological order.
                list.Sort(delegate(MeetingDataModel x, MeetingDataModel y)
                {
                    return DateTime.Compare(x.StartTime, y.StartTime);
                });

                // The existing collection is cleared and refilled rather than replaced; the
                // default value in the property metadata is one object shared by every instance
                // that never sets its own collection.
                MyAppointment.Clear();

                foreach (var item in list)
                {
                    // EndTime is derived from the start plus Duration minutes, so a 10:00 meeting
                    // of 90 minutes ends at 11:30; IsOwn is true when BeInvited is 0 and
                    // EnableWatermark when Watermark is non-zero.
                    var appointment = new Appointment()
                    {
                        StartTime = item.StartTime,
                        EndTime = item.StartTime.AddMinutes(item.Duration),
                        SpanStartAhead = item.BeforeTime,
                        MeetingNumber = item.MeetingNumber,
                        IsCycleMeeting = (item.ConfType == 2),
                        ConfName = item.ConfName,
                        HostName = item.HostName,
                        TToken = item.TToken,
                        TUserID = item.TUserID,
                        IsOwn = (item.BeInvited == 0),
                        VirtualConfId = item.VirtualConfId,
                        Password = item.Password,
                        MeetingCapacity = item.MeetingCapacity,
                        EnableWatermark = item.Watermark != 0,
                        AppointmentDateVisibility = Visibility.Collapsed,

                    };
                    MyAppointment.Add(appointment);
                }

                // Meetings are grouped by both start day and end day so a meeting running from
                // 23:00 to 01:00 marks both calendar days; Distinct then removes days that appear
                // in both groupings.
                var appointmentStartDateGroup = from a in MyAppointment
                                                group a by a.StartTime.Date into g
                                                select g;
                var appointmentEndDateGroup = from a in MyAppointment
                                              group a by a.EndTime.Date into g
                                              select g;
                var appointmentDates = appointmentStartDateGroup.Union(appointmentEndDateGroup);
                meetingCalendar.AppointmentDates = new ObservableCollection<DateTime>(
                    (from g in appointmentDates
                    select g.Key).Distinct());

                // A selected day earlier than today is moved to today, so after a reload the
                // calendar never stays on a past date.
                if (meetingCalendar.SelectedDate.Date < DateTime.Now.Date)
                {
                    meetingCalendar.SetSelectedDate(DateTime.Now.Date);
                }
                // Assigning through the property, not SetValue, runs the setter below and rebuilds
                // the visible list for the newly loaded data.
                this.SelectedDate = meetingCalendar.SelectedDate;
            }
            finally
            {
                mw.HideLoadingBox();
            }
        }

        /// <summary>
        /// 选择的会议日期
        /// </summary>
        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            // The filtering lives in the CLR wrapper, so it only runs when code assigns
            // SelectedDate; a binding or SetValue on SelectedDateProperty would store the value
            // without refreshing the list.
            set
            {
                SetValue(SelectedDateProperty, value);
                // A meeting is shown on a day when it starts or ends that day; one running 23:00
                // to 01:00 appears on both days.
                DisplayMyAppointment = new ObservableCollection<Appointment>(MyAppointment.Where(a => a.StartTime.Date == value.Date || a.EndTime.Date == value.Date));
                if (DisplayMyAppointment.Any())
                {
                    infoContainer.Visibility = Visibility.Visible;

                    // Meetings that started before the selected day are ones carried over from the
                    // previous day, so their date is made visible to tell them apart; items are
                    // only updated when the day has any meetings.
                    foreach (var item in MyAppointment)
                    {
                        if (item.StartTime.Date < value.Date)
                        {
                            item.AppointmentDateVisibility = Visibility.Visible;
                        }
                        else
                        {
                            item.AppointmentDateVisibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    infoContainer.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 所有会议
        /// </summary>
        public ObservableCollection<Appointment> MyAppointment
        {
            get { return (ObservableCollection<Appointment>)GetValue(MyAppointmentProperty); }
            set { SetValue(MyAppointmentProperty, value); }
        }

        /// <summary>
        /// 显示会议列表
        /// </summary>
        public ObservableCollection<Appointment> DisplayMyAppointment
        {
            get { return (ObservableCollection<Appointment>)GetValue(DisplayMyAppointmentProperty); }
            set
            {
                SetValue(DisplayMyAppointmentProperty, value);
                // The list box is hidden for an empty collection; a null value would throw here.
                if (value.Any())
                {
                    ScheduledMeetingsListBox.Visibility = Visibility.Visible;
                }
                else
                {
                    ScheduledMeetingsListBox.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The calendar reports a full DateTime, and only its day part is kept so the start and end
        /// date comparisons in the setter match.
        /// </summary>
        private void meetingCalendar_SelectedDateChanged(DateTime newSelectedDate)
        {
            SelectedDate = newSelectedDate.Date;
        }

        /// <summary>
        /// Loads data before subscribing; reading mainWindow returns null when Tag is not a
        /// MainWindow, so subscribing would then throw.
        /// </summary>
        public void Init()
        {
            GetMeetingList();

            if (!attachedDelEvent)
            {
                attachedDelEvent = true;
                mainWindow.DelAppointmentFinsihed += MainWindow_DelAppointmentFinsihed;
            }
        }

        private void btnComtainer_Click(object sender, RoutedEventArgs e)
        {
            // Clicks bubble from every button in the item template; anything that is not a Button
            // is ignored, and the Name selects the action.
            if (e.OriginalSource is Button)
            {
                var button = e.OriginalSource as Button;

                switch (button.Name)
                {
                    case "startMeetingBtn":
                        #region StartMeeting
                        {
                            // Starting is refused while another meeting is in progress; break
                            // leaves the switch, so nothing further runs.
                            if (App.InMeetingProcess)
                            {
                                if (Application.Current.MainWindow is MainWindow)
                                    (Application.Current.MainWindow as MainWindow).ShowMessageBox(TryFindResource("AlreadyInMeeting").ToString(), "");
                                break;
                            }

                            var appointment = button.Tag as Appointment;
                            if (appointment == null)
                            {
                                var errorMessage = TryFindResource("myAppointment_MeetingInfoInvalid").ToString();
                                (Application.Current.MainWindow as MainWindow).ShowMessageBox(errorMessage, "");

                                break;
                            }

                            // A meeting with a watermark can only be started while the video SDK
                            // login is online.
                            if (appointment.EnableWatermark && (App.VideoSdkLoginStatus != LoginStatus.Online))
                            {
                                var errorMessage = TryFindResource("MeetingTips_NeedReLoginToStartMeeting").ToString();
                                (Application.Current.MainWindow as MainWindow).ShowMessageBox(errorMessage, "");

                                break;
                            }

                            // Every break and exception after this point passes through the
                            // finally block, so the loading box is always hidden again.
                            mainWindow.ShowLoadingBox();

                            try
                            {
                                var errorRes = string.Empty;

                                // Only Exclusive and Concurrent accounts are held to the time
                                // window; with a 10:00 start and a 15-minute SpanStartAhead,
                                // starting is allowed from 09:45 until the end time.
                                if (App.AccountType == AccountType.Exclusive
                                    || App.AccountType == AccountType.Concurrent
                                    )
                                {
                                    if (appointment.StartTime.AddMinutes(-appointment.SpanStartAhead) > DateTime.Now)
                                        errorRes = "notAllowStartConf";
                                    else if (appointment.EndTime < DateTime.Now)
                                        errorRes = "notAllowStartExpiredMeeting";
                                }

                                if (!string.IsNullOrEmpty(errorRes))
                                {
                                    mainWindow.ShowMessageBox(this.FindResource(errorRes).ToString(), "");
                                    break;
                                }

                                // PrepareStartMeeting runs before StartMeeting, and ReleaseMeeting
                                // in the catch undoes the preparation when the SDK throws.
                                App.PrepareStartMeeting(appointment.MeetingNumber);

                                App.StartMeeting(appointment.TUserID, App.NickName, appointment.TToken, appointment.MeetingNumber, "");
                            }
                            catch (RalbeVikSDKException exp)
                            {
                                App.ReleaseMeeting();

                                string message;

                                // Two specific SDK exception messages select dedicated resource
                                // texts; any other message is shown after a generic prefix.
                                if (exp.Message == "28")
                                    message = this.TryFindResource("VideoSdkError_MeetingTimeNotUp").ToString();
                                else if (exp.Message == "29")
                                    message = this.TryFindResource("VideoSdkError_MeetingTimeOver").ToString();
                                else
                                    message = this.TryFindResource("myAppointment_StartMeetingErrorPrefix").ToString() + " " + exp.Message;

                                mainWindow.ShowMessageBox(message, "");
                            }
                            finally
                            {
                                mainWindow.HideLoadingBox();
                            }
                        }
                        #endregion
                        break;
                    case "editMeetingBtn":
                        #region EditMeeting
                        {
                            var mw = this.mainWindow;
                            if (mw != null)
                            {
                                var frm = mw.content_ScheduleMeeting;

                                var appointment = (button.Tag as Appointment);

                                if (appointment != null)
                                {
                                    // Accounts other than Exclusive cannot edit a meeting whose
                                    // start time has passed; Exclusive accounts skip this check.
                                    if (App.AccountType != AccountType.Exclusive && appointment.StartTime < DateTime.Now)
                                    {
                                        mw.ShowMessageBox(this.FindResource("MeetingTimeOver").ToString(), "");
                                        break;
                                    }
                                }

                                mw.ShowLoadingBox();


                                // The server copy is read again because a meeting that has already
                                // gone live must not be edited, even if the local list is older.
                                var confModel = App.ConferenceService.GetConfBymeetingNumber(appointment.MeetingNumber);

                                if (confModel != null && confModel.ConfStatus == Models.Response.ConfStatus.Progressing)  //会议已经开始则不允许编辑会议
                                {
                                    mw.HideLoadingBox();
                                    mw.ShowMessageBox(this.FindResource("MeetingIsLive").ToString(), "");
                                    break;
                                }

                                if (confModel != null)
                                {
                                    // Edit options come from the server model, not from the cached
                                    // Appointment; numeric flags are turned into booleans by
                                    // testing for non-zero.
                                    var confDetail = new AppointmentDetails()
                                    {
                                        AppointmentType = AppointmentTypeEnum.Selection,
                                        ConfName = confModel.MeetingName,
                                        HostKey = confModel.HostKey,
                                        MeetingNumber = confModel.MeetingNumber,
                                        OptionJbh = (int)confModel.OptionJbh,
                                        OptionVideoHost = (int)confModel.optionVideoHost,
                                        OptionVideoParticipants = (int)confModel.optionVideoParticipants,
                                        StartTime = confModel.StartTime,
                                        EndTime = confModel.StartTime.AddMinutes(confModel.Duration),
                                        ConfStatus = (ViewModels.ConfStatus)confModel.ConfStatus,
                                        IsCycle = confModel.ConfType == 2,
                                        SpanStartAhead = confModel.SpanStartAhead,
                                        ConfNumParties = confModel.ConfNumParties ?? 0,
                                        EnableWatermark = confModel.Watermark != 0,
                                        EnableInterpretation = confModel.Interpretation != 0,
                                        EnableEnterpriseWebcast = confModel.EnterpriseWebcast != 0,
                                        EnableCustomWebcast = confModel.CustomWebcast != 0,
                                        StreamUrl = confModel.StreamUrl,
                                        StreamKey = confModel.StreamKey,
                                        StreamWatchUrl = confModel.WatchUrl,
                                    };

                                    // The edit form gets its Tag, IgnoreInit and the appointment
                                    // details before its Init runs, and only then is it shown in
                                    // place of this control.
                                    frm.Tag = mw;
                                    frm.IgnoreInit = true;
                                    frm.SetAppointmentInfo(confDetail);
                                    frm.Init();

                                    frm.Visibility = Visibility.Visible;

                                    this.Visibility = Visibility.Collapsed;

                                    mw.titleText.Text = this.FindResource("myAppointment_composeIconTooltip").ToString();
                                }

                                mw.HideLoadingBox();
                            }
                        }
                        #endregion
                        break;
                    case "delMeetingBtn":
                        #region DelMeeting
                        {
                            var appointment = button.Tag as Appointment;

                            // Only asks for confirmation; the list reloads when the MainWindow
                            // raises DelAppointmentFinsihed, handled above.
                            mainWindow.ShowDelAppointmentConfirm(appointment.MeetingNumber.ToString());
                        }
                        #endregion
                        break;
                    case "inviteMeetingBtn":
                        #region InviteMeeting
                        {
                            var appointment = button.Tag as Appointment;

                            // All invite fields are copied onto the MainWindow before
                            // ShowInviteBox; the cast truncates the duration, so 90.5 minutes
                            // becomes 90, and SelectLimit caps the number of contacts at the
                            // meeting's capacity.
                            mainWindow.InviteMeetingNumber = appointment.MeetingNumber.ToString();
                            mainWindow.InviteVirtualMeetingId = appointment.VirtualConfId;
                            mainWindow.InviteMeetingName = appointment.ConfName.ToString();
                            mainWindow.InviteMeetingStartTime = appointment.StartTime;
                            mainWindow.InviteMeetingDuration = (int)appointment.Duration.TotalMinutes;
                            mainWindow.contactsForInvite.SelectLimit = appointment.MeetingCapacity;
                            mainWindow.ShowInviteBox();
                        }
                        #endregion
                        break;
                    case "joinThisMeetingBtn":
                        #region JoinMeeting
                        {
                            if (App.InMeetingProcess)
                            {
                                if (Application.Current.MainWindow is MainWindow)
                                    (Application.Current.MainWindow as MainWindow).ShowMessageBox(TryFindResource("AlreadyInMeeting").ToString(), "");
                                break;
                            }
                            var appointment = button.Tag as Appointment;

                            try
                            {
                                // No loading box is shown here; after ReleaseMeeting the SDK
                                // exception is rethrown, so the caller's handler must deal with
                                // it.
                                App.JoinMeeting(App.NickName, appointment.MeetingNumber, null, null, appointment.Password);
                            }
                            catch (RalbeVikSDKException)
                            {
                                App.ReleaseMeeting();
                                throw;
                            }
                        }
                        #endregion
                        break;
                }
            }
        }

        /// <summary>
        /// Returns null rather than throwing when Tag is unset or is some other type.
        /// </summary>
        private MainWindow mainWindow
        {
            get
            {
                if (this.Tag != null && this.Tag is MainWindow)
                {
                    return this.Tag as MainWindow;
                }
                return null;
            }
        }

        /// <summary>
        /// Reloads the month first and then shows either the given success resource or the
        /// common_failed text.
        /// </summary>
        private void ShowMessage(bool result, string successResourceKey)
        {
            Init();
            if (mainWindow != null)
            {
                if (result)
                {
                    mainWindow.ShowMessageBox(this.FindResource(successResourceKey).ToString(), "");
                }
                else
                {
                    mainWindow.ShowMessageBox(this.FindResource("common_failed").ToString(), "");
                }
            }
        }

        /// <summary>
        /// Re-fetches for the month of the calendar's current selected date, which also reapplies
        /// the past-date reset.
        /// </summary>
        private void meetingCalendar_CalendarDateChanged()
        {
            GetMeetingList();
        }
    }
}

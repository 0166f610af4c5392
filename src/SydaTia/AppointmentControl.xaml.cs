/*
 * Code-behind for a WPF form that schedules a new meeting or edits an existing one, depending on
 * OperateMode. The account type (Shared, Exclusive or Concurrent) decides which capacity controls
 * are shown and which conference-service call is made. Init resets the form for scheduling, and
 * SetAppointmentInfo switches it to Edit mode and loads a meeting. Both set OperateMode, whose
 * setter re-lays out the child controls. Changes to date, time, duration or lead time refresh room
 * availability (Shared) or the remaining concurrent count (Concurrent) through
 * UpdateMeetingRoomsCapacityInfo, gated by a flag while controls are filled in code. okBtn_Click
 * validates the inputs, copies them into ConfInfo, calls the service and then shows a success
 * dialog or returns to My Meetings, while input handlers filter the text boxes and a background
 * thread keeps the time zone label current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using NimUtility;
using SydaTia.ViewModels;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using SydaTia.Models.Response;
using System.Globalization;
using Microsoft.Win32;
using System.Collections;


namespace SydaTia
{
    /// <summary>
    /// AppointmentControl.xaml 的交互逻辑
    /// </summary>
    public partial class AppointmentControl : UserControl, Controls.IControlBase
    {
        /// <summary>
        /// 会议起始时间的分钟步进为kMinuteStep。
        /// </summary>
        private const int kMinuteStep = 15;

        /// <summary>
        /// 控制修改会议起始时间等时，是否更新会议室可预约情况。因为有些情况等用户重新选择时间后再更新。
        /// </summary>
        bool UpdateRoomsAvailabilityWhenSelectionChange = false;

        #region prompt time timer of meeting passwd and topic
        // is used to hide the passwd-prompt delay 3s
        System.Windows.Threading.DispatcherTimer timerHidePswdPrompt = null;
        // is used to hide the topic-prompt delay 3s
        System.Windows.Threading.DispatcherTimer timerHideTopicPrompt = null;
        #endregion timers

        /// <summary>
        /// Backing field for OperateMode. Always assign through the property so that
        /// UpdateChildControlsState runs.
        /// </summary>
        private AppointmentControlOperateMode OperateMode_;

        /// <summary>
        /// Lead-time choices in minutes (0, 30, 60, 120), filled in the constructor. An index in
        /// StartMeetingAheadComboBox is used as an index into this list, so both must keep the same
        /// order.
        /// </summary>
        List<int> StartAheadSpanList = new List<int>();
        /// <summary>
        /// Hours 0–23 for the duration hour combo. Because the list starts at zero, SelectedIndex
        /// equals the hour count.
        /// </summary>
        ObservableCollection<int> HourSelectList = new ObservableCollection<int>();
        /// <summary>
        /// Duration minutes in kMinuteStep steps: 0, 15, 30, 45. Index 1 means 15 minutes.
        /// </summary>
        ObservableCollection<int> MinuteSelectList = new ObservableCollection<int>();
        /// <summary>
        /// All minutes 0–59. Used only when an edited meeting's duration is not a multiple of
        /// kMinuteStep, so that a remainder such as 20 minutes can be shown. Index equals minute
        /// value.
        /// </summary>
        ObservableCollection<int> MinuteSelectListForEditMeeting = new ObservableCollection<int>();
        /// <summary>
        /// Holds a single entry, the edited Shared meeting's party count, for the read-only
        /// capacity combo shown in Edit mode.
        /// </summary>
        ObservableCollection<int> RoomCapacityListForEditMeeting = new ObservableCollection<int>();

        /// <summary>
        /// Last availability result from the conference service. CapacityWithAvailabilityComboBox
        /// items are built from it in the same order, so a combo index is also an index into this
        /// list. Null until the first UpdateAvailableRooms call.
        /// </summary>
        List<RoomCapacityModel> RoomsCapacityList = null;

        public static string MeetingTheme = null;

        #region "Dependency Properties"
        public static readonly DependencyProperty SelectedMeetingRoomProperty =
      DependencyProperty.Register("SelectedMeetingRoom", typeof(MeetingRoom), typeof(AppointmentControl), new PropertyMetadata(null));

        /// <summary>
        /// The default AppointmentDetails in the metadata is one object shared by every instance of
        /// this control until ConfInfo is assigned. Init (when not skipped) and SetAppointmentInfo
        /// assign a new or caller-supplied object.
        /// </summary>
        public static readonly DependencyProperty confInfoProperty = DependencyProperty.Register(
        "ConfInfo", typeof(AppointmentDetails), typeof(AppointmentControl), new PropertyMetadata(new AppointmentDetails()));
        #endregion

        /// <summary>
        /// Start time of the meeting loaded by SetAppointmentInfo. A failed Shared or Exclusive
        /// edit puts the time picker back to this value.
        /// </summary>
        System.DateTime meetingStartTime;

        #region constructor
        public AppointmentControl()
        {
            BizDebugger.Instance.Debug("Start init AppointmentControl");
            // Must run first: it creates the named XAML elements that every following line
            // touches.
            this.InitializeComponent();
            // Starts the background thread that refreshes the time zone label about once a second
            // for the life of the process.
            this.AutoRefreshTimeZone();
            //// clear invalid character for meeting topic 
            DataObject.AddPastingHandler(this.txtTopic, new DataObjectPastingEventHandler(this.OnPasteToMeetingTopic));
            // to capture invalid character when input in language CN and IME is on
            TextCompositionManager.AddPreviewTextInputUpdateHandler(txtTopic, txtTopic_PreviewTextInputUpdate);
            // PreviewTextInputUpdate fires while an IME composition is still open, and
            // PreviewTextInput fires when text is committed. Both route through
            // PreviewMeetingTopicTextInput, so invalid characters are caught at either stage.
            TextCompositionManager.AddPreviewTextInputHandler(txtTopic, txtTopic_PreviewTextInput);

            for (int hour = 0; hour < 24; hour++)
            {
                HourSelectList.Add(hour);
            }
            hourSelectComboBox.ItemsSource = HourSelectList;
            // Stepping by kMinuteStep (15) gives 0, 15, 30, 45. Changing the step changes which
            // stored durations fit the standard combo and which need the edit-only one.
            for (int i = 0; i < 60 ;i = i + kMinuteStep)
            {
                MinuteSelectList.Add(i);
            }
            minuteSelectComboBox.ItemsSource = MinuteSelectList;
            for (int i = 0; i < 60; i++)
            {
                //It is used for prompt old meeting duration when edit meeting
                MinuteSelectListForEditMeeting.Add(i);
            }
            minuteSelectComboBoxForEditMeeting.ItemsSource = MinuteSelectListForEditMeeting;
            // Pasting into the password box is filtered by PasteMeetingPswdHandler with the same
            // character and length rules as typed input.
            DataObject.AddPastingHandler(this.txtHostPassword, new DataObjectPastingEventHandler(PasteMeetingPswdHandler));
            // These values line up by index with the items of StartMeetingAheadComboBox. Init
            // selects index 1, so 30 minutes is the default lead time.
            StartAheadSpanList.Add(0);
            StartAheadSpanList.Add(30);
            StartAheadSpanList.Add(60);
            StartAheadSpanList.Add(120);

            // The cycle tip starts hidden and is shown only while cbxIsCycle is checked, through
            // its Checked and Unchecked handlers.
            cycleMeetingTip.Visibility = Visibility.Collapsed;
            CapacityComboxBoxForEditMeeting.ItemsSource = RoomCapacityListForEditMeeting;
        }
        #endregion

        /// <summary>
        /// 粘贴会议主题时：超过长度则取消粘贴并提示；否则将非法字符替换为空格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPasteToMeetingTopic(object sender, DataObjectPastingEventArgs e)
        {
            // Reads the clipboard as Unicode text. The length check below counts what the box will
            // hold after the paste replaces the current selection.
            string pasteText = e.DataObject.GetData(DataFormats.UnicodeText) as string;
            // Example: 120 characters in the box, 10 of them selected, and a 20-character paste
            // gives 120 - 10 + 20 = 130 > 128. The whole paste is refused rather than cut to fit.
            if (txtTopic.Text.Length - txtTopic.SelectionLength + pasteText.Length > 128)
            {
                e.CancelCommand();
                MeetingTopicPromptTextBlock.Text = this.FindResource("appointment_MeetingTopicLengthPrompt").ToString();
                this.MeetingTopicPrompt.Visibility = Visibility.Visible;
                if (this.timerHideTopicPrompt != null)
                {
                    this.timerHideTopicPrompt.Stop();
                    this.timerHideTopicPrompt = null;
                }
                // A fresh timer replaces any running one, so the prompt stays a full 3 seconds
                // after the latest refused paste.
                this.timerHideTopicPrompt = new System.Windows.Threading.DispatcherTimer();
                this.timerHideTopicPrompt.Interval = new TimeSpan(0, 0, 3);
                this.timerHideTopicPrompt.Tick += new System.EventHandler(this.TimerHideTopicPrompt_Tick);
                this.timerHideTopicPrompt.Start();
                return;
            }

            // Same character set as PreviewMeetingTopicTextInput. Pasted text is repaired here
            // (each such character becomes a space) instead of being rejected, and the length is
            // unchanged, so the check above still holds.
            char[] invalidCharacters = new char[] { '\\', '/', ':', '"', '*', '?', '<', '>', '|' };
            foreach (char invalidCharacter in invalidCharacters)
            {
                pasteText = pasteText.Replace(invalidCharacter, ' ');
            }

            // Replacing e.DataObject makes the text box insert the cleaned text instead of the
            // original clipboard contents.
            DataObject cleanedData = new DataObject();
            cleanedData.SetText(pasteText);
            e.DataObject = cleanedData;
        }

        /// <summary>
        /// Launch time zone setting dialog of Windows
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timeZoneInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only opens the dialog. The label picks up any change through the polling thread, not
            // here.
            App.ConferenceService.DisplaySystemTimeZoneDialog();
        }

        /// <summary>
        /// Queue time zone retrieving task for UI update
        /// </summary>
        private void AutoRefreshTimeZone()
        {
            // The loop never exits. Marking the thread as background lets the process end without
            // waiting for it.
            Thread t = new Thread(() =>
            {
                while (true)
                {
                    // Dispatcher.Invoke is synchronous, so each pass waits for the UI thread to
                    // reach SystemIdle priority and run RefreshTimeZone before the one-second
                    // sleep starts.
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new DelegateSetNewestTimeZone(() =>
                    {
                        this.RefreshTimeZone();
                    }));
                    Thread.Sleep(1000);
                }
            }
            );
            t.Name = "TimeZoneWatcherThread";
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Real task of fetching time zone
        /// </summary>
        delegate void DelegateSetNewestTimeZone();

        private void RefreshTimeZone()
        {
            //// force to update the time zone data, because TimeZone.CurrentTimeZone will cache time zone and not update automatically.
            TimeZoneInfo.ClearCachedData();

            // TimeZoneInfo.Local is read after the cache is cleared, so a zone changed in Windows,
            // for example through the dialog opened above, is picked up on the next pass.
            string timeZoneId = TimeZoneInfo.Local.Id;
            string timeZoneDisplayName = TimeZoneInfo.Local.DisplayName;
            // An application resource keyed by the zone id overrides the system display name when
            // present, giving a localized label. Otherwise the Windows display name is used.
            object objTimeZoneDisplayName = Application.Current.TryFindResource(timeZoneId);
            if (objTimeZoneDisplayName != null)
            {
                timeZoneDisplayName = objTimeZoneDisplayName.ToString();
            }

            // Assigns only when the text differs, so the once-a-second poll does not re-set the
            // label each time.
            if (timeZoneDisplayName != timeZoneInfo.Text)
                timeZoneInfo.Text = timeZoneDisplayName;
        }

        #region methods
        /// <summary>
        /// 设置本界面初始值
        /// </summary>
        public void Init()
        {
            // Scoped debug logger. Its Debug call at the end marks when the method has finished.
            BizDebugger debugger = new BizDebugger("AppointmentControl.Init");
            // The optional feature sections follow site capabilities on every call, even when the
            // rest of the reset is skipped by IgnoreInit.
            LiveStreamingContainer.Visibility = App.SupportLiveStreaming ? Visibility.Visible : Visibility.Collapsed;
            WatermarkOptionContainer.Visibility = App.IsSiteSupportWatermark ? Visibility.Visible : Visibility.Collapsed;
            InterpretationOptionContainer.Visibility = App.IsSupportInterpretation ? Visibility.Visible : Visibility.Collapsed;

            // 从编辑会议界面切换过来，这里不进行初始化；
            // 只有在以下情况才进行初始化操作：
            //1、在“预约会议”标签加载时；
            //2、编辑会议界面修改会议成功后保存，切回“我的会议”前。
            if (IgnoreInit == false)
            {
                // Setting Schedule runs UpdateChildControlsState. That clears password, streaming,
                // watermark, interpretation and capacity inputs left over from an earlier booking.
                this.OperateMode = AppointmentControlOperateMode.Schedule;
                // A fresh object keeps later edits off the meeting shown before. The ConfInfo
                // setter fills ConfName with the default name built from App.NickName.
                this.ConfInfo = new AppointmentDetails();

                //公共部分，默认开始时间为当前时间的下一个整点时刻，持续时间为1小时
                DateTime defaultStartTime = DateTime.Now.AddHours(1);
                // Minutes and seconds are dropped after adding an hour, which gives the next whole
                // hour. At 09:40 the default start is 10:00, and at 09:00 it is also 10:00.
                System.DateTime precisionHourTimeNow = new System.DateTime(defaultStartTime.Year, defaultStartTime.Month, defaultStartTime.Day, defaultStartTime.Hour, 0, 0);
                this.datePicker.SetDate(precisionHourTimeNow);
                this.timeInput.SetTime(precisionHourTimeNow);

                // Suppresses the availability lookups that the SelectionChanged handlers would
                // otherwise make for each combo set below. A single UpdateMeetingRoomsCapacityInfo
                // call runs once everything is in place.
                UpdateRoomsAvailabilityWhenSelectionChange = false;
                // Index 1 of HourSelectList with index 0 of MinuteSelectList gives the default
                // one-hour duration.
                this.hourSelectComboBox.SelectedIndex = 1;
                this.minuteSelectComboBox.SelectedIndex = 0;

                // Index 1 of StartAheadSpanList is 30 minutes of lead time.
                this.StartMeetingAheadComboBox.SelectedIndex = 1;
                UpdateRoomsAvailabilityWhenSelectionChange = true;
                UpdateMeetingRoomsCapacityInfo();

                this.scrollView.ScrollToTop();
            }
            else
            {
                // The skip flag is one-shot. It is cleared here so that the next Init resets the
                // form again.
                IgnoreInit = false;
            }

            debugger.Debug("Finished All");
        }

        public enum AppointmentControlOperateMode
        {
            Schedule,       // 预约
            Edit            // 修改
        }

        public AppointmentControlOperateMode OperateMode
        {
            get
            {
                return OperateMode_;
            }
            set
            {
                OperateMode_ = value;
                // Every assignment, even of the current mode, re-applies visibility and enabled
                // state. For Schedule it also clears the option inputs.
                UpdateChildControlsState();
            }
        }

        /// <summary>
        /// 给定时间与时长，获取用户会议室当天已预约的会议列表
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private List<Appointment> GetAppointmentListForCurrentUser(DateTime date)
        {
            // The query covers the whole calendar month that contains date, not only that day.
            List<Appointment> scheduleInfosOfCurrentMonth = new List<Appointment>();

            DateTime monthStartTime = new DateTime(date.Year, date.Month, 1);
            // DaysInMonth gives the last day of the month, for example 29 for February in a leap
            // year. 23:59:59 closes the range at the end of that day.
            DateTime monthEndTime = new DateTime(date.Year, date.Month,
                DateTime.DaysInMonth(date.Year, date.Month), 23, 59, 59);

            List<MeetingDataModel> dataList = App.ConferenceService.GetConfsByLoginNameAndTime(monthStartTime, monthEndTime, false);

            foreach (MeetingDataModel item in dataList)
            {
                // EndTime is StartTime plus Duration minutes. A 10:00 start with Duration 90 ends
                // at 11:30.
                Appointment tempScheduleInfo = new Appointment
                {
                    StartTime = item.StartTime,
                    EndTime = item.StartTime.AddMinutes(item.Duration),
                    MeetingNumber = item.MeetingNumber,
                    ConfName = item.ConfName,
                    HostName = item.HostName,
                    TToken = item.TToken,
                    TUserID = item.TUserID
                };
                scheduleInfosOfCurrentMonth.Add(tempScheduleInfo);
            }

            return scheduleInfosOfCurrentMonth;
        }

        private void ResetDetailsUI()
        {
            // Called after a meeting is loaded and after every OK press, whatever the outcome. It
            // scrolls to the top and gives the date picker the current time as its start date.
            this.scrollView.ScrollToTop();
            this.datePicker.SetStartDate(System.DateTime.Now);
        }

        public AppointmentDetails ConfInfo
        {
            get { return (AppointmentDetails)GetValue(confInfoProperty); }
            set
            {
                // Captured before SetValue so the notification below can carry both the old and
                // the new object.
                AppointmentDetails oldValue = ConfInfo;
                // An empty name becomes App.NickName followed by the localized default-name
                // resource. If that resource is missing, the ?. yields null and only the nickname
                // is used.
                if (String.IsNullOrEmpty(value.ConfName))
                {
                    value.ConfName = App.NickName + this.FindResource("appointment_defaultMeetingName")?.ToString();
                }

                SetValue(confInfoProperty, value);
                // These option controls are pushed from the new value here. okBtn_Click reads them
                // back into ConfInfo.
                optionJbh.IsChecked = value.OptionJbh == (int)OptionJbhStatus.Yes;
                (value.OptionVideoHost == (int)OptionVideoHostStatus.No ? hostUnchecked : hostChecked).IsChecked = true;
                (value.OptionVideoParticipants == (int)OptionVideoParticipantsStatus.No ? attendeeUnchecked : attendeeChecked).IsChecked = true;
                OnPropertyChanged(new DependencyPropertyChangedEventArgs(confInfoProperty, oldValue, value));
            }
        }

        public void SetAppointmentInfo(AppointmentDetails appointmentInfo)
        {
            // A null meeting leaves the form untouched, including its current mode.
            if (null == appointmentInfo)
            {
                return;
            }

            // Set first, so that UpdateChildControlsState has already switched to the edit-only
            // minute combo before the values are filled in. For Shared accounts it has also
            // disabled date, time and capacity.
            this.OperateMode = AppointmentControlOperateMode.Edit;

            //// init data
            //// There are some conversions between appointmentInfo.StartTime and confInfo.StartTime, 
            //// it is odd but work fine.
            //// The daylight saving affect the test, but need same conversion for same result.
            this.ConfInfo = appointmentInfo;
            // Kept so that a failed Shared or Exclusive update in okBtn_Click can put the picker
            // back to the original start.
            meetingStartTime = appointmentInfo.StartTime;
            this.hostPassword.IsChecked = !string.IsNullOrEmpty(this.ConfInfo.HostKey);
            this.cbxIsCycle.IsChecked = appointmentInfo.IsCycle;
            // Called directly because assigning IsChecked its current value raises no Checked
            // event, and the password box visibility must still match the checkbox.
            this.hostPassword_Checked(null, null);

            this.timeInput.SetTime(appointmentInfo.StartTime);
            this.datePicker.SetDate(appointmentInfo.StartTime);
            
            // Blocks the availability lookups the combo handlers would make while duration and
            // lead time are set. One refresh runs after the feature sections below.
            UpdateRoomsAvailabilityWhenSelectionChange = false;

            //// select and set current duration
            this.hourSelectComboBox.SelectedIndex = this.HourSelectList.IndexOf(appointmentInfo.Duration.Hours);
            // Worked cases: a 1h30 duration finds 30 at index 2 of MinuteSelectList. A 1h20
            // duration gives -1 there and falls to the 0–59 list, where index 20 is 20 minutes.
            int minuteIndex = this.MinuteSelectList.IndexOf(appointmentInfo.Duration.Minutes);
            if (minuteIndex != -1) //If its minutes is a multiple of kMinuteStep,use MinuteSelectList.
            {
                this.minuteSelectComboBox.SelectedIndex = minuteIndex;
                this.minuteSelectComboBox.Visibility = Visibility.Visible;
                this.minuteSelectComboBoxForEditMeeting.Visibility = Visibility.Hidden;
            }
            else //If it's not,use MinuteSelectListForEditMeeting
            {
                this.minuteSelectComboBoxForEditMeeting.SelectedIndex =
                    this.MinuteSelectListForEditMeeting.IndexOf(appointmentInfo.Duration.Minutes);
                this.minuteSelectComboBox.Visibility = Visibility.Hidden;
                this.minuteSelectComboBoxForEditMeeting.Visibility = Visibility.Visible;
            }

            if (App.AccountType == AccountType.Shared)
            {
                // Capacity cannot change when editing a Shared meeting, so the combo offers only
                // the meeting's current party count and selects it. The lead time is matched by
                // value in StartAheadSpanList.
                this.RoomCapacityListForEditMeeting.Clear();
                this.RoomCapacityListForEditMeeting.Add(appointmentInfo.ConfNumParties);
                this.CapacityComboxBoxForEditMeeting.SelectedIndex = 0;
                this.StartMeetingAheadComboBox.SelectedIndex = this.StartAheadSpanList.IndexOf(appointmentInfo.SpanStartAhead);
            }
            else if (App.AccountType == AccountType.Concurrent)
            {
                //如果是编辑并发会议，那么不修改并发数输入框中用户输入的内容
                this.textBoxConcurrentCount.Text = appointmentInfo.ConfNumParties.ToString(CultureInfo.InvariantCulture);
                this.StartMeetingAheadComboBox.SelectedIndex = this.StartAheadSpanList.IndexOf(appointmentInfo.SpanStartAhead);
            }

            // Re-enables availability updates now that all selections made in code are done.
            UpdateRoomsAvailabilityWhenSelectionChange = true;

            #region live streaming
            // The feature box is checked when either webcast kind is on. The box and both kind
            // choices are then disabled, so an edit keeps the original webcast type while the
            // stream text fields stay enabled.
            this.LiveStreamingFeatureCheckBox.IsChecked = appointmentInfo.EnableEnterpriseWebcast | appointmentInfo.EnableCustomWebcast;
            this.EnterpriseWebcastRadioBtn.IsChecked = appointmentInfo.EnableEnterpriseWebcast;
            this.CustomWebcastRadioBtn.IsChecked = appointmentInfo.EnableCustomWebcast;
            this.StreamServerTextBox.Text = appointmentInfo.StreamUrl;
            this.StreamKeyTextBox.Text = appointmentInfo.StreamKey;
            // The key goes into both the text box and the password box, because okBtn_Click reads
            // whichever one is visible.
            this.StreamKeyPasswordBox.Password = appointmentInfo.StreamKey;
            this.WebcastWatchUrlTextBox.Text = appointmentInfo.StreamWatchUrl;
            this.LiveStreamingFeatureCheckBox.IsEnabled = false;
            this.EnterpriseWebcastRadioBtn.IsEnabled = false;
            this.CustomWebcastRadioBtn.IsEnabled = false;
            #endregion
            #region watermark
            this.WatermarkFeatureCheckBox.IsChecked = appointmentInfo.EnableWatermark;
            #endregion
            #region interpretation
            this.InterpretationFeatureCheckBox.IsChecked = appointmentInfo.EnableInterpretation;
            #endregion
            // One refresh with the loaded time, duration and lead time. For Concurrent accounts in
            // Edit mode, the query also carries this meeting's number.
            UpdateMeetingRoomsCapacityInfo();

            ResetDetailsUI();
        }

        /// <summary>
        /// 根据当前选择的模式，来更新界面显示
        /// </summary>
        private void UpdateChildControlsState()
        {
            // True only in Schedule mode. It decides which duration and capacity controls are
            // shown and, for Shared accounts, whether time and capacity can be changed.
            bool isEnableEditingConfInfo = false;

            if (this.OperateMode == AppointmentControlOperateMode.Schedule)
            {
                isEnableEditingConfInfo = true;
                this.okBtn.Content = this.FindResource("appointment_OK").ToString();
                //1、将上一次预约的加密设置清空；
                //2、将上一次预约的直播相关设置清空；
                this.hostPassword.IsChecked = false;
                this.LiveStreamingFeatureCheckBox.IsEnabled = true;
                this.LiveStreamingFeatureCheckBox.IsChecked = false;
                this.EnterpriseWebcastRadioBtn.IsEnabled = true;
                this.CustomWebcastRadioBtn.IsEnabled = true;
                this.StreamServerTextBox.Text = string.Empty;
                this.StreamKeyTextBox.Text = string.Empty;
                this.StreamKeyPasswordBox.Password = string.Empty;
                this.WebcastWatchUrlTextBox.Text = string.Empty;
                //3、将上一次预约的水印设置清空
                this.WatermarkFeatureCheckBox.IsChecked = false;
                //4、将上一次预约的同传设置清空
                this.InterpretationFeatureCheckBox.IsChecked = false;
                //5、若支持会议容量指定，则用默认值重置输入框；否则清空用户之前输入的数值
                if (App.IsMeetingAutoIncreaseCapacity)
                {
                    this.inputConcurrentCountPlaceholder.Visibility = Visibility.Hidden;
                    //4.1.3.1 如果会议自适应扩容，则就使用默认最初容量
                    this.textBoxConcurrentCount.Text = App.MeetingInitCapacity.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    //4.1.3.2 如果会议不自适应扩容，则会议列表显示会议实际容量，而会议列表项操作菜单可以对会议进行扩容
                    this.inputConcurrentCountPlaceholder.Visibility = Visibility.Visible;
                    this.textBoxConcurrentCount.Text = string.Empty;
                }
            }
            else
            {
                isEnableEditingConfInfo = false;
                this.okBtn.Content = this.FindResource("appointment_update").ToString();
                // Edit mode keeps whatever SetAppointmentInfo wrote into the capacity box, so only
                // the placeholder is hidden.
                this.inputConcurrentCountPlaceholder.Visibility = Visibility.Hidden;
            }

            // Exclusive accounts get no lead-time or capacity controls, and Shared accounts get
            // the room-capacity section. Concurrent accounts get the lead time and, only without
            // auto-increase, the concurrency input.
            if (App.AccountType == AccountType.Shared)
            {
                this.StartAheadGrid.Visibility = Visibility.Visible;
                this.SharedCapacityContainer.Visibility = Visibility.Visible;
                this.ConcurrentCapacityContainer.Visibility = Visibility.Collapsed;
            }
            else if (App.AccountType == AccountType.Exclusive)
            {
                this.StartAheadGrid.Visibility = Visibility.Collapsed;
                this.SharedCapacityContainer.Visibility = Visibility.Collapsed;
                this.ConcurrentCapacityContainer.Visibility = Visibility.Collapsed;
            }
            else if (App.AccountType == AccountType.Concurrent)
            {
                this.StartAheadGrid.Visibility = Visibility.Visible;
                this.SharedCapacityContainer.Visibility = Visibility.Collapsed;
                //如果用户允许会议自适应扩容，那么不显示并发数输入框；否则显示（以限制会议并发数）
                if (App.IsMeetingAutoIncreaseCapacity)
                {
                    this.ConcurrentCapacityContainer.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.ConcurrentCapacityContainer.Visibility = Visibility.Visible;
                }
            }

            // 专有账号的循环会议功能
            this.CycleMeetingContainer.Visibility = App.AccountType == AccountType.Exclusive ? Visibility.Visible : Visibility.Collapsed;
            // The cycle setting can be changed only when scheduling. In Edit mode the box shows
            // the loaded value but is disabled.
            this.cbxIsCycle.IsEnabled = isEnableEditingConfInfo;

            //// update UI display properties
            this.scrollView.Margin = isEnableEditingConfInfo ? new Thickness(0) : new Thickness(0, 20, 0, 0);
            // Cancel appears only in Edit mode. It returns to My Meetings without saving.
            this.cancelBtn.Visibility = isEnableEditingConfInfo ? Visibility.Collapsed : Visibility.Visible;
            // Schedule mode uses the availability combo built from RoomsCapacityList. Edit mode
            // shows the single-entry combo filled by SetAppointmentInfo instead.
            this.CapacityComboxBoxForEditMeeting.Visibility = isEnableEditingConfInfo ? Visibility.Hidden : Visibility.Visible;
            this.CapacityWithAvailabilityComboBox.Visibility = isEnableEditingConfInfo ? Visibility.Visible : Visibility.Collapsed;
            this.ShowAvailableTimesBtn.Visibility = isEnableEditingConfInfo ? Visibility.Visible : Visibility.Hidden;
            // Schedule mode uses the 15-minute combo. SetAppointmentInfo may swap back to it after
            // this runs in Edit mode, when the stored minutes fit the 15-minute list.
            this.minuteSelectComboBox.Visibility = isEnableEditingConfInfo ? Visibility.Visible : Visibility.Hidden;
            this.minuteSelectComboBoxForEditMeeting.Visibility =
                isEnableEditingConfInfo ? Visibility.Hidden : Visibility.Visible;

            //// shared account: time and capacity can only be changed in new reservation mode
            if (App.AccountType == AccountType.Shared)
            {
                // For account types other than Shared, the enabled state of these controls is not
                // touched here.
                this.datePicker.IsEnabled = isEnableEditingConfInfo;
                this.timeInput.IsEnabled = isEnableEditingConfInfo;
                this.hourSelectComboBox.IsEnabled = isEnableEditingConfInfo;
                this.minuteSelectComboBox.IsEnabled = isEnableEditingConfInfo;
                this.minuteSelectComboBoxForEditMeeting.IsEnabled = isEnableEditingConfInfo;
                this.CapacityComboxBoxForEditMeeting.IsEnabled = isEnableEditingConfInfo;
                this.StartMeetingAheadComboBox.IsEnabled = isEnableEditingConfInfo;
            }
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // The hosting MainWindow comes in through Tag. Every message box and the loading
            // overlay in this method go through it.
            MainWindow mainWnd = this.Tag as MainWindow;

            // 1.检查合法性
            // 1.1 检查会议主题
            if (String.IsNullOrEmpty(this.txtTopic.Text))
            {
                mainWnd.ShowMessageBox(this.FindResource("appointment_emptyTopic").ToString(), "");
                return;
            }

            // 1.2 检查会议时长合法性
            this.ConfInfo.StartTime = this.timeInput.SelectedTime;
            int hourNum = this.HourSelectList[this.hourSelectComboBox.SelectedIndex];
            // Minutes come from whichever combo is visible, and the Edit-mode branch below reads
            // the 0–59 combo instead. Example: hour index 1 and minute index 3 give 60 + 45 = 105
            // minutes.
            int minNum = this.minuteSelectComboBox.Visibility == Visibility.Visible ? this.MinuteSelectList[this.minuteSelectComboBox.SelectedIndex] : 0;
            if (OperateMode == AppointmentControlOperateMode.Edit
                && this.minuteSelectComboBoxForEditMeeting.Visibility == Visibility.Visible)
            {
                minNum = this.MinuteSelectListForEditMeeting[this.minuteSelectComboBoxForEditMeeting.SelectedIndex];
            }
            int duration = hourNum * 60 + minNum;
            this.ConfInfo.EndTime = this.ConfInfo.StartTime.Add(TimeSpan.FromMinutes(duration));

            // Compared with the local current time, so a start even a few seconds in the past is
            // refused.
            if (this.ConfInfo.StartTime < DateTime.Now)
            {
                mainWnd.ShowMessageBox(this.FindResource("appointment_pastBlock").ToString(), "");
                return;
            }

            if (this.ConfInfo.Duration.TotalMinutes == 0)
            {
                mainWnd.ShowMessageBox(this.FindResource("appointment_invalidDuration").ToString(), "");
                return;
            }

            // Stays 0 for non-Concurrent accounts. It is written to ConfNumParties only on the
            // Concurrent branches.
            int meetingCapacity = 0;//会议最大人数
            if (App.AccountType == AccountType.Concurrent)
            {
                //1.3 并发账号需检查并发数合法性
                if (String.IsNullOrEmpty(this.textBoxConcurrentCount.Text) || String.IsNullOrWhiteSpace(this.textBoxConcurrentCount.Text))
                {
                    //1.3.1 检查并发数是否为空
                    mainWnd.ShowMessageBox(this.TryFindResource("appointment_InputCapacityPrompt").ToString(), "");
                    return;
                }
                // int.TryParse also fails for digit strings beyond the int range, which then show
                // the invalid-character message.
                if (!int.TryParse(this.textBoxConcurrentCount.Text, out meetingCapacity))
                {
                    //1.3.2 检查并发数是否含有非法字符
                    mainWnd.ShowMessageBox(this.TryFindResource("appointment_InputCapacityInvalidCharPrompt").ToString(), "");
                    return;
                }
                // The accepted range is 2 to App.MeetingMaxCapacity inclusive. With a maximum of
                // 100, both 1 and 101 are refused, while 2 and 100 pass.
                if (meetingCapacity < 2 || meetingCapacity > App.MeetingMaxCapacity)
                {
                    //1.3.3 检查并发数是否超过最大值，至少为2
                    string template = this.TryFindResource("appointment_InputInvalidCapacityPrompt").ToString();
                    mainWnd.ShowMessageBox(String.Format(CultureInfo.InvariantCulture, template, App.MeetingMaxCapacity), "");
                    return;
                }
            }

            #region check live streaming parameter
            // Enterprise webcast clears all stream fields. Custom webcast needs a non-empty
            // server, key and watch URL. With the feature off, every webcast field is reset below.
            if (this.LiveStreamingFeatureCheckBox.IsChecked == true)
            {
                if (this.EnterpriseWebcastRadioBtn.IsChecked == true)
                {
                    this.ConfInfo.EnableEnterpriseWebcast = true;
                    this.ConfInfo.EnableCustomWebcast = false;
                    this.ConfInfo.StreamUrl = null;
                    this.ConfInfo.StreamKey = null;
                    this.ConfInfo.StreamWatchUrl = null;
                }
                else if (this.CustomWebcastRadioBtn.IsChecked == true)
                {
                    this.ConfInfo.EnableCustomWebcast = true;
                    this.ConfInfo.EnableEnterpriseWebcast = false;
                    this.ConfInfo.StreamUrl = this.StreamServerTextBox.Text;
                    // Show/hide copies the key between the two boxes only when toggled, so the
                    // visible box holds the latest edit.
                    if (StreamKeyPasswordBox.Visibility == Visibility.Visible)
                    {
                        this.ConfInfo.StreamKey = this.StreamKeyPasswordBox.Password;
                    }
                    else
                    {
                        this.ConfInfo.StreamKey = this.StreamKeyTextBox.Text;
                    }
                    this.ConfInfo.StreamWatchUrl = this.WebcastWatchUrlTextBox.Text;
                    if (string.IsNullOrEmpty(this.ConfInfo.StreamUrl) ||
                        string.IsNullOrEmpty(this.ConfInfo.StreamKey) ||
                        string.IsNullOrEmpty(this.ConfInfo.StreamWatchUrl))
                    {
                        //直播开启且自定义推流时，推流服务器地址、推流秘钥、直播观看地址不能为空
                        string template = this.TryFindResource("appointment_StreamParameterIsEmptyPrompt").ToString();
                        mainWnd.ShowMessageBox(template, "");
                        return;
                    }
                }
                else
                {
                    // If neither webcast kind is selected, an error is logged and the webcast
                    // fields already on ConfInfo are left as they were.
                    NLog.LogManager.GetCurrentClassLogger().Error("the webcast option is abnormal.");
                }
            }
            else
            {
                this.ConfInfo.EnableEnterpriseWebcast = false;
                this.ConfInfo.EnableCustomWebcast = false;
                this.ConfInfo.StreamUrl = null;
                this.ConfInfo.StreamKey = null;
                this.ConfInfo.StreamWatchUrl = null;
            }

            // The option flags are read back from the controls that the ConfInfo setter filled. A
            // checked "unchecked" radio stores No, and anything else stores Yes.
            this.ConfInfo.EnableWatermark = this.WatermarkFeatureCheckBox.IsChecked == true;
            this.ConfInfo.EnableInterpretation = this.InterpretationFeatureCheckBox.IsChecked == true;
            this.ConfInfo.OptionJbh = (int)(this.optionJbh.IsChecked == true ? OptionJbhStatus.Yes : OptionJbhStatus.No);
            this.ConfInfo.OptionVideoHost = (int)(this.hostUnchecked.IsChecked == true ? OptionVideoHostStatus.No : OptionVideoHostStatus.Yes);
            this.ConfInfo.OptionVideoParticipants = (int)(this.attendeeUnchecked.IsChecked == true ? OptionVideoParticipantsStatus.No : OptionVideoParticipantsStatus.Yes);
            #endregion
            #region check meeting password
            // The check reads ConfInfo.HostKey, not the text box. At least 6 characters are
            // required here, while the input and paste handlers allow at most 10 letters or
            // digits.
            if (this.hostPassword.IsChecked == true)
            { //会议设置了密码
                if (String.IsNullOrEmpty(this.ConfInfo.HostKey) || this.ConfInfo.HostKey.Length < 6)
                {
                    mainWnd.ShowMessageBox(this.FindResource("appointment_MeetingPswdPrompt2").ToString(), "");
                    return;
                }
            }
            else
            {
                // Without a password the key is cleared, so an edit removes any key the meeting
                // had.
                this.ConfInfo.HostKey = string.Empty; 
            }
            #endregion

            // 没有可用的会议室
            if (this.OperateMode == AppointmentControlOperateMode.Schedule && App.AccountType == AccountType.Shared && this.CapacityWithAvailabilityComboBox.SelectedIndex < 0)
            {
                // No capacity entry selected, for example because the availability list was empty,
                // means there is no room to book. This is checked before the loading box appears.
                mainWnd.ShowMessageBox(this.FindResource("ReserveRoomError").ToString(), "");
                return;
            }

            BizDebugger debugger = new BizDebugger();

            // Both the success and failure branches reach HideLoadingBox at the end. The Schedule
            // success path also hides it earlier, before its modal dialog.
            mainWnd.ShowLoadingBox();

            // 2.1 预约普通模式与专有模式会议会议
            bool success = false;
            // Filled by reference by the reservation calls. In Edit mode it is set to the existing
            // meeting number.
            string meetingNumber = "";
            string errorCode = String.Empty;
            string remoteInvokeErrorDescription = String.Empty;

            if (this.OperateMode == AppointmentControlOperateMode.Schedule)
            {
                if (App.AccountType == AccountType.Shared)
                {
                    // The selected combo index picks the capacity from RoomsCapacityList, which
                    // shares the combo's order.
                    this.ConfInfo.ConfNumParties = this.RoomsCapacityList[this.CapacityWithAvailabilityComboBox.SelectedIndex].Capacity;
                    this.ConfInfo.SpanStartAhead = this.StartAheadSpanList[this.StartMeetingAheadComboBox.SelectedIndex];
                    success = App.ConferenceService.ShareUserConfReservation(this.ConfInfo, ref meetingNumber, out errorCode, out remoteInvokeErrorDescription);
                }
                else if (App.AccountType == AccountType.Exclusive)
                {
                    // Exclusive bookings set no party count or lead time on ConfInfo here.
                    success = App.ConferenceService.ConfReservation(this.ConfInfo, ref meetingNumber, out errorCode, out remoteInvokeErrorDescription);
                }
                else if (App.AccountType == AccountType.Concurrent)
                {
                    this.ConfInfo.ConfNumParties = meetingCapacity;
                    this.ConfInfo.SpanStartAhead = this.StartAheadSpanList[this.StartMeetingAheadComboBox.SelectedIndex];
                    // Concurrent bookings use the same shared-reservation call, with the typed
                    // capacity as the party count.
                    success = App.ConferenceService.ShareUserConfReservation(this.ConfInfo, ref meetingNumber, out errorCode, out remoteInvokeErrorDescription);
                }
            }
            else
            {
                meetingNumber = this.ConfInfo.MeetingNumber;
                if (App.AccountType == AccountType.Shared)
                {
                    success = App.ConferenceService.ModifyShareModeMeeting(this.ConfInfo, out errorCode, out remoteInvokeErrorDescription);
                }
                else if (App.AccountType == AccountType.Exclusive)
                {
                    success = App.ConferenceService.ModifyExclusiveModeMeeting(this.ConfInfo, out errorCode, out remoteInvokeErrorDescription);
                }
                else if (App.AccountType == AccountType.Concurrent)
                {
                    //并发账号修改输入框中的并发数，暂时不修改会议实际容量
                    this.ConfInfo.ConfNumParties = meetingCapacity;
                    this.ConfInfo.SpanStartAhead = this.StartAheadSpanList[this.StartMeetingAheadComboBox.SelectedIndex];
                    success = App.ConferenceService.ModifyConcurrentModeMeeting(this.ConfInfo, out errorCode, out remoteInvokeErrorDescription);
                }
            }

            debugger.Debug("---okBtn_Click--- Finished call ConfReservation API");

            if (success)
            {
                // The invite details on the main window are set for both modes before the branch.
                mainWnd.InviteMeetingNumber = meetingNumber;
                mainWnd.InviteMeetingName = this.txtTopic.Text;
                // The start ticks are relabelled as Local kind, with no time conversion.
                mainWnd.InviteMeetingStartTime = new DateTime(this.ConfInfo.StartTime.Ticks, DateTimeKind.Local);
                mainWnd.InviteMeetingDuration = (int)this.ConfInfo.Duration.TotalMinutes;

                switch (this.OperateMode)
                {
                    case AppointmentControlOperateMode.Schedule:
                        {
                            // The loading box is hidden before the modal dialog, which blocks
                            // until it is closed.
                            mainWnd.HideLoadingBox();
                            ScheduleSuccessPromptWindow messageBox = null;
                            try
                            {
                                // The finally block removes the disable layer and switches tabs
                                // even if the dialog throws, then looks up the virtual id and may
                                // open the invite box.
                                mainWnd.ShowDisableOperateLayer(true);
                                messageBox = new ScheduleSuccessPromptWindow();
                                messageBox.Owner = mainWnd;
                                messageBox.MeetingTopic = this.txtTopic.Text;
                                messageBox.MeetingID = meetingNumber;
                                messageBox.MeetingTime = this.ConfInfo.StartTime;

                                if (App.AccountType == AccountType.Shared)
                                {
                                    messageBox.MeetingCapacity = this.ConfInfo.ConfNumParties;
                                }
                                else if (App.AccountType == AccountType.Exclusive)
                                {
                                    messageBox.MeetingCapacity = App.PrivateMeetingRoomCapacity;
                                }
                                else if (App.AccountType == AccountType.Concurrent)
                                {
                                    messageBox.MeetingCapacity = this.ConfInfo.ConfNumParties;
                                }

                                // The invite contact picker is limited to the meeting capacity, so
                                // a 25-party meeting allows 25 selections.
                                mainWnd.contactsForInvite.SelectLimit = (uint)messageBox.MeetingCapacity;
                                messageBox.ShowDialog();
                            }
                            finally
                            {
                                mainWnd.ShowDisableOperateLayer(false);
                                mainWnd.SwitchToFirstTab();

                                // The virtual id is looked up after booking. If no meeting is
                                // found, the previous InviteVirtualMeetingId stays.
                                ConfigDataModel conf = App.ConferenceService.GetConfBymeetingNumber(meetingNumber);
                                if (conf != null)
                                    mainWnd.InviteVirtualMeetingId = conf.VirtualConfId.GetValueOrDefault();

                                // The invite box opens only when the user chose the select-user
                                // action in the success dialog.
                                if (messageBox != null && messageBox.operation == ScheduleMessageBox.SELECTRUSER)
                                    mainWnd.ShowInviteBox();
                            }

                            // Resets the form for the next booking. It runs after the finally
                            // block has finished.
                            Init();
                        }
                        break;
                    case AppointmentControlOperateMode.Edit:
                        {
                            // After a successful edit, the form returns to My Meetings and reloads
                            // its list so the change is visible.
                            SwitchToMyMeetingsTab();
                            UpdateMyMeetingsTab();
                        }
                        break;
                }
            }
            else
            {
                switch (this.OperateMode)
                {
                    case AppointmentControlOperateMode.Schedule:
                        {
                            // Error codes are compared as strings returned by the service. 202 and
                            // 104 get their own messages for every account type. Otherwise the
                            // message depends on the account type, with the service's description
                            // as detail.
                            if (errorCode == "202")
                            {
                                mainWnd.ShowMessageBox(this.FindResource("appointment_haveExisted").ToString(), "");
                            }
                            else if (errorCode == "104")
                            {
                                mainWnd.ShowMessageBox(this.FindResource("appointment_InvalidCharacterInMeetingTopic").ToString(), "");
                            }
                            else if (App.AccountType == AccountType.Exclusive)
                            {
                                mainWnd.ShowMessageBox(this.FindResource("appointment_reserveFailed").ToString(), remoteInvokeErrorDescription);
                            }
                            else if (App.AccountType == AccountType.Shared)
                            {
                                mainWnd.ShowMessageBox(this.FindResource("ReserveRoomError").ToString(), remoteInvokeErrorDescription);
                            }
                            else if (App.AccountType == AccountType.Concurrent)
                            {
                                mainWnd.ShowMessageBox(this.FindResource("ReserveRoomError").ToString(), remoteInvokeErrorDescription);
                            }
                            else
                            {
                                mainWnd.ShowMessageBox(this.FindResource("ReserveRoomError").ToString(), remoteInvokeErrorDescription);
                            }
                        }
                        break;
                    case AppointmentControlOperateMode.Edit:
                        {
                            if (App.AccountType == AccountType.Shared)
                            {
                                mainWnd.ShowMessageBox(this.FindResource("appointment_modifyFailed").ToString(), remoteInvokeErrorDescription);
                                // Puts the time picker back to the loaded start, so a failed edit
                                // does not leave the attempted time showing.
                                this.timeInput.SetTime(meetingStartTime);
                            }
                            else if (App.AccountType == AccountType.Exclusive)
                            {
                                mainWnd.ShowMessageBox(this.FindResource("appointment_modifyFailed").ToString(), remoteInvokeErrorDescription);
                                this.timeInput.SetTime(meetingStartTime);
                            }
                            else if (App.AccountType == AccountType.Concurrent)
                            {
                                // For Concurrent edits, code 101 gets a dedicated message without
                                // detail text.
                                if (errorCode == "101")
                                {
                                    mainWnd.ShowMessageBox(this.FindResource("appointment_ConcurrentReserveError").ToString(), string.Empty);
                                }
                                else
                                {
                                    mainWnd.ShowMessageBox(this.FindResource("appointment_modifyFailed").ToString(), remoteInvokeErrorDescription);
                                }
                            }
                        }
                        break;
                    default:
                        // Reached only for a mode value outside the enum's two members.
                        mainWnd.ShowMessageBox(this.FindResource("common_failed").ToString(), "");
                        break;
                }
            }

            debugger.Debug("---okBtn_Click--- start ResetDetailsUI");
            // Runs after both success and failure, so the form scrolls to the top in either case.
            ResetDetailsUI();
            debugger.Debug("---okBtn_Click--- Finished ResetDetailsUI");
            mainWnd.HideLoadingBox();
        }

        private void timeInput_SelectedTimeChanged(DateTime selectedTime)
        {
            // Keeps the date picker on the day of the chosen time, then refreshes availability
            // without checking the suppression flag.
            this.datePicker.SetDate(selectedTime);
            UpdateMeetingRoomsCapacityInfo();
        }

        private void hourInput_SelectedNumberChanged(object sender, SelectionChangedEventArgs e)
        {
            // Blocks a zero duration. Picking 0 hours while 0 minutes is selected moves minutes to
            // 15 (index 1 in the 15-minute list, index 15 in the 0–59 list) and returns without
            // refreshing here.
            if (this.minuteSelectComboBox.Visibility == Visibility.Visible)
            {
                if (this.hourSelectComboBox.SelectedIndex == 0
                    && this.minuteSelectComboBox.SelectedIndex == 0)
                {
                    this.minuteSelectComboBox.SelectedIndex = 1;
                    return;
                }
            }
            else
            {
                if (this.hourSelectComboBox.SelectedIndex == 0
                    && this.minuteSelectComboBoxForEditMeeting.SelectedIndex == 0)
                {   
                    this.minuteSelectComboBoxForEditMeeting.SelectedIndex = 15;
                    return;                    
                }
            }

            // Honors the suppression flag that Init and SetAppointmentInfo set while they fill the
            // combos.
            if (UpdateRoomsAvailabilityWhenSelectionChange)
                UpdateMeetingRoomsCapacityInfo();
        }

        /// <summary>
        /// 获取或设置初始化标志。对话框显示之前，会议详情部分会进行初始化；在编辑会议对话框，切换过来再次显示会议详情时，
        /// 会设置此标志为true，这样会议详情部分就不会重置。
        /// </summary>
        public bool IgnoreInit
        {
            get;
            set;
        }
        #endregion //methods



        #region event handlers
        private void hostPassword_Checked(object sender, RoutedEventArgs e)
        {
            // Visibility follows the checkbox. SetAppointmentInfo also calls this directly with
            // null arguments.
            this.txtHostPassword.Visibility = hostPassword.IsChecked.Value
                ? Visibility.Visible : Visibility.Collapsed;
        }
        private void hostPassword_Unchecked(object sender, RoutedEventArgs e)
        {
            this.txtHostPassword.Visibility = hostPassword.IsChecked.Value
                ? Visibility.Visible : Visibility.Collapsed;
            // Unchecking also clears the typed password.
            this.txtHostPassword.Text = "";
        }

        private void cbxIsCycle_Checked(object sender, RoutedEventArgs e)
        {
            this.cycleMeetingTip.Visibility = Visibility.Visible;
        }

        private void cbxIsCycle_Unchecked(object sender, RoutedEventArgs e)
        {
            this.cycleMeetingTip.Visibility = Visibility.Collapsed;
        }

        private void SwitchToMyMeetingsTab()
        {
            MainWindow mainWnd = this.Tag as MainWindow;

            if (mainWnd != null)
            {
                // Shows the My Meetings content and hides this control. It does nothing if Tag is
                // not a MainWindow.
                mainWnd.content_MyMeetings.Visibility = Visibility.Visible;
                this.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void UpdateMyMeetingsTab()
        {
            MainWindow mainWnd = this.Tag as MainWindow;
            if (mainWnd != null)
            {
                // Reloads the My Meetings list by running its Init.
                mainWnd.content_MyMeetings.Init();
            }
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // 取消时切回我的会议
            SwitchToMyMeetingsTab();
        }

        private void datePicker_SelectedDateChanged(DateTime selectedDate)
        {
            // Passes the picked date on to the time input, then refreshes availability without
            // checking the suppression flag.
            this.timeInput.SetTime(selectedDate);
            UpdateMeetingRoomsCapacityInfo();
        }

        /// <summary>
        /// When meeting passwd is invalid or emput, will launch this routine to 
        /// show a prompt info for user.
        /// </summary>
        private void ShowMeetingPswdPrompt()
        {
            // Replaces any running timer, so the prompt hides 3 seconds after the latest rejected
            // input.
            this.MeetingPswdPrompt.Visibility = Visibility.Visible;
            if (this.timerHidePswdPrompt != null)
            {
                this.timerHidePswdPrompt.Stop();
                this.timerHidePswdPrompt = null;
            }
            this.timerHidePswdPrompt = new System.Windows.Threading.DispatcherTimer();
            this.timerHidePswdPrompt.Interval = new TimeSpan(0, 0, 3);
            this.timerHidePswdPrompt.Tick += new System.EventHandler(this.TimerHidePswdPrompt_Tick);
            this.timerHidePswdPrompt.Start();
        }

        private void txtHostPassword_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // IsAlphabetic accepts ASCII letters and digits only, and rejects an empty string.
            bool isalphabet = this.IsAlphabetic(e.Text);
            bool cancelByAlphabet = false;
            // Length after the typed text replaces the selection. With 9 characters and nothing
            // selected, one more gives 10 and is allowed, while an 11th gives 11 and is refused.
            int inputLength = this.txtHostPassword.Text.Length - this.txtHostPassword.SelectionLength + e.Text.Length;
            if (!isalphabet || inputLength > 10)
                cancelByAlphabet = true;

            // Setting Handled to true drops the typed text, so the box keeps its previous content.
            e.Handled = cancelByAlphabet;
            if (cancelByAlphabet)
            {
                ShowMeetingPswdPrompt();
            }
        }

        /// <summary>
        /// when the delay time is arrive, stop to display passwd prompt
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerHidePswdPrompt_Tick(object sender, EventArgs e)
        {
            this.MeetingPswdPrompt.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Key_Down: when user press 'Space' or 'Spanish', correspoding key code will be delivered
        /// to IME, exit IME operation and change to text into textbox. So raise a flag: when process
        /// 'Spanish', will set a flag to handled, so that character will not be accepted by textbox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtHostPassword_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Space is refused outright. ImeProcessed keystrokes are swallowed so an IME cannot
            // compose text into the password box.
            if (e.Key == System.Windows.Input.Key.Space || e.Key == System.Windows.Input.Key.ImeProcessed)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// when user paste some text to password textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasteMeetingPswdHandler(object sender, DataObjectPastingEventArgs e)
        {
            // A paste is accepted only when the clipboard holds string data made only of letters
            // and digits that fits in 10 characters after replacing the selection. Otherwise the
            // whole paste is cancelled and the prompt is shown.
            bool needAccept = false;

            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string str = e.DataObject.GetData(typeof(String)) as string;

                if (this.IsAlphabetic(str))
                    needAccept = true;

                if (needAccept)  //check the text length and content if 'needAccept' is true
                {
                    if (this.txtHostPassword.Text.Length - this.txtHostPassword.SelectionLength + str.Length > 10)
                        needAccept = false;
                }
            }

            if (!needAccept)
            {
                e.CancelCommand();
                ShowMeetingPswdPrompt();
            }
        }

        private bool IsAlphabetic(string s)
        {
            // Anchored pattern: every character must be an ASCII letter or digit, and + needs at
            // least one, so both an empty string and "ab c" fail.
            Regex regex = new Regex("^[a-zA-Z0-9]+$");
            return regex.IsMatch(s);
        }

        /// <summary>
        /// 更新可用的会议室
        /// </summary>
        private void UpdateAvailableRooms()
        {
            // Duration in minutes from whichever minute combo is visible. For example, 2 hours and
            // 15 minutes gives 135.
            int hourNum = this.HourSelectList[this.hourSelectComboBox.SelectedIndex];
            int minNum = this.minuteSelectComboBox.Visibility == Visibility.Visible
                ? this.MinuteSelectList[this.minuteSelectComboBox.SelectedIndex]
                : this.MinuteSelectListForEditMeeting[this.minuteSelectComboBoxForEditMeeting.SelectedIndex];
            int meetingDuration = hourNum * 60 + minNum;

            // Lead time in minutes, taken from StartAheadSpanList by the combo's index.
            int leadTime = this.StartAheadSpanList[StartMeetingAheadComboBox.SelectedIndex];
            // Replaces RoomsCapacityList. The combo is rebuilt from it right after, so indexes in
            // both stay aligned.
            this.RoomsCapacityList = App.ConferenceService.GetMeetingRoomsAvailability(this.timeInput.SelectedTime, meetingDuration, leadTime);

            // The previous selection is restored by position after the rebuild, not by capacity
            // value.
            int lastSelectedCapIndex = this.CapacityWithAvailabilityComboBox.SelectedIndex;
            this.CapacityWithAvailabilityComboBox.Items.Clear();
            foreach (RoomCapacityModel room in this.RoomsCapacityList)
            {
                string item = null;
                // Each item reads as the capacity followed by the localized vacant or engaged
                // label. The vacant label is used when AvailableCount is above 0.
                if (room.AvailableCount > 0)
                {
                    string roomVacant = this.FindResource("RoomVacant").ToString();
                    item = string.Format("{0} {1}", room.Capacity, roomVacant);
                }
                else
                {
                    string roomEngaged = this.FindResource("RoomEngaged").ToString();
                    item = string.Format("{0} {1}", room.Capacity, roomEngaged);
                }
                this.CapacityWithAvailabilityComboBox.Items.Add(item);
            }
            // An empty result leaves nothing selected, which okBtn_Click treats as no room
            // available for a Shared booking.
            if (this.RoomsCapacityList.Count > 0)
            {
                if (lastSelectedCapIndex < 0)
                    this.CapacityWithAvailabilityComboBox.SelectedIndex = 0;
                else
                    this.CapacityWithAvailabilityComboBox.SelectedIndex = lastSelectedCapIndex;
            }
        }

        /// <summary>
        /// 预览会议标题文本输入时发生。【说明：不包括按住并重复输入字符时的重复该事件的情况】
        /// 对中文拼音输入法输入的拼音进行检测，并符合条件时提示，是通过检测compositionText来实现的。
        /// </summary>
        /// <param name="TextInput"></param>
        /// <param name="e"></param>
        /// <param name="CheckLength"></param>
        private void PreviewMeetingTopicTextInput(
            string TextInput,
            System.Windows.Input.TextCompositionEventArgs e,
            bool CheckLength)
        {
            // Rejects text containing any of the characters that a paste would turn into spaces.
            bool containInvalidCharacter = false;
            char[] InvalidCharacters = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
            foreach (char s in InvalidCharacters)
            {
                if (TextInput.IndexOf(s) >= 0)
                {
                    containInvalidCharacter = true;
                    break;
                }
            }

            bool moreThan128Char = false;
            if (CheckLength)
            {
                // Counts what the box would hold after this input replaces the selection. More
                // than 128 characters is refused.
                if (txtTopic.Text.Length - txtTopic.SelectionLength + TextInput.Length > 128)
                {
                    moreThan128Char = true;
                    MeetingTopicPromptTextBlock.Text = this.FindResource("appointment_MeetingTopicLengthPrompt").ToString();
                }
            }
            // When both checks fail, the invalid-character message is shown, because it is written
            // last.
            if (containInvalidCharacter)
            {
                MeetingTopicPromptTextBlock.Text = this.FindResource("appointment_InvalidCharacterInMeetingTopic").ToString();
            }

            if (containInvalidCharacter || moreThan128Char)
            {
                // Setting Handled to true drops this input. For a composition update it stops the
                // uncommitted IME text.
                e.Handled = true;
                this.MeetingTopicPrompt.Visibility = Visibility.Visible;
                if (this.timerHideTopicPrompt != null)
                {
                    this.timerHideTopicPrompt.Stop();
                    this.timerHideTopicPrompt = null;
                }
                // A fresh 3-second timer for each rejection. Its tick collapses the prompt.
                this.timerHideTopicPrompt = new System.Windows.Threading.DispatcherTimer();
                this.timerHideTopicPrompt.Interval = new TimeSpan(0, 0, 3);
                this.timerHideTopicPrompt.Tick += new System.EventHandler(this.TimerHideTopicPrompt_Tick);
                this.timerHideTopicPrompt.Start();
            }
        }

        /// <summary>
        /// 预览会议标题文本输入过程，用于捕获输入法输入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtTopic_PreviewTextInputUpdate(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Checks the uncommitted IME composition text, so the prompt can appear before the
            // text is committed.
            PreviewMeetingTopicTextInput(e.TextComposition.CompositionText, e, true);
        }

        /// <summary>
        /// 预览会议标题文本输入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtTopic_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Checks committed text with the same rules.
            PreviewMeetingTopicTextInput(e.Text, e, true);
        }

        /// <summary>
        /// when meeting topic has invalid character, will show a prompt
        ///  and when the delay time is arrive, stop to display this prompt
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerHideTopicPrompt_Tick(object sender, EventArgs e)
        {
            // Collapses the prompt, unlike the password prompt, which is only hidden and keeps its
            // layout space.
            this.MeetingTopicPrompt.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 允许提前预约会议跨度改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartMeetingAheadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The lead time changes the availability window, so this refreshes unless Init or
            // SetAppointmentInfo is filling the form.
            if (this.UpdateRoomsAvailabilityWhenSelectionChange)
                UpdateMeetingRoomsCapacityInfo();
        }

        /// <summary>
        /// 当前可预约时段
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowAvailableTimesBtn_Click(object sender, RoutedEventArgs e)
        {
            DateTime availableTimeBeginTime;//可预约时段起始时间
            DateTime availableTimeEndTime;//可预约时段结束时间
            // Lead time in minutes for the selected index. It widens the query window for future
            // days and is passed on to the window.
            int startAheadTimeSpan = this.StartAheadSpanList[StartMeetingAheadComboBox.SelectedIndex];
            // Today gives a window from now to 23:59:59 tomorrow. A later day D with a 60-minute
            // lead gives a window from 23:00 on the day before D to 23:59:59 on D+1.
            if (this.timeInput.SelectedTime.Date == DateTime.Now.Date)
            {
                //选择时间为当天则，可预约时段为当前时间至次日23时59分59秒
                availableTimeBeginTime = DateTime.Now;
                var nextDay = DateTime.Now.AddDays(1);
                availableTimeEndTime = new DateTime(nextDay.Year, nextDay.Month, nextDay.Day, 23, 59, 59);
            }
            else
            {
                //选择时间为次日及以后则，可预约时段为会议开始当天预约提前量前的0时，至次日23时59分59秒
                availableTimeBeginTime = new DateTime(this.timeInput.SelectedTime.Year, this.timeInput.SelectedTime.Month, this.timeInput.SelectedTime.Day);
                var nextDay = availableTimeBeginTime.AddDays(1);
                availableTimeEndTime = new DateTime(nextDay.Year, nextDay.Month, nextDay.Day, 23, 59, 59);
                // The lead time is subtracted only for future days. For today the window starts at
                // the current moment.
                availableTimeBeginTime = availableTimeBeginTime.AddMinutes(-startAheadTimeSpan);
            }

            //准备查询会议室传会所有会议室列表
            List<RoomBasicMeetingListDataModel> roomList = new List<RoomBasicMeetingListDataModel>();//存储传会所有会议室列表

            //开始查询
            ResultWithListPagerData<RoomBasicMeetingListDataModel> queryResultWithPageInfo = App.ConferenceService.GetAllConfsByRoomInSite(
                    availableTimeBeginTime,
                    availableTimeEndTime,
                    1,
                    20);

            //另存当页查询到的数据
            if (queryResultWithPageInfo.Data.Count > 0)
            {
                roomList.AddRange(queryResultWithPageInfo.Data);
            }

            //继续查询后续页（若有）
            if (queryResultWithPageInfo.TotalPage > 1)
            {
                // Page 1 is fetched first to learn TotalPage, then pages 2 to TotalPage are
                // fetched one at a time with page size 20. For example, 45 rooms means 3 pages,
                // the last holding 5.
                for (int i = 2; i <= queryResultWithPageInfo.TotalPage; i++)
                {
                    queryResultWithPageInfo = App.ConferenceService.GetAllConfsByRoomInSite(
                        availableTimeBeginTime,
                        availableTimeEndTime,
                        i,
                        20);
                    if (queryResultWithPageInfo.Data.Count > 0)
                    {
                        roomList.AddRange(queryResultWithPageInfo.Data);
                    }

                }
            }

            //按会议室容量排序
            roomList.Sort(new RoomComparer());

            // Modal window for picking a free slot. The main window's disable layer is shown while
            // it is open and removed in finally.
            AvailableTimeWindow wnd = new AvailableTimeWindow();

            var window = this.Tag as MainWindow;
            if(window != null)
            {
                wnd.Owner = window;
                window.ShowDisableOperateLayer(true);
            }

            try
            {
                wnd.StartAhead = startAheadTimeSpan;
                wnd.ScheduleDate = this.timeInput.SelectedTime;
                int hourNum = this.HourSelectList[this.hourSelectComboBox.SelectedIndex];
                // Minutes are read from the 15-minute list, the one shown in Schedule mode where
                // this button is visible.
                int minNum = this.MinuteSelectList[this.minuteSelectComboBox.SelectedIndex];
                wnd.MeetingDuration = new TimeSpan(hourNum, minNum, 0);
                // Passes 0 when no capacity is selected.
                wnd.SelectedRoomCapacity = this.CapacityWithAvailabilityComboBox.SelectedIndex < 0 ? 0 : this.RoomsCapacityList[this.CapacityWithAvailabilityComboBox.SelectedIndex].Capacity;
                wnd.RoomList = roomList;
                // Only the capacity values, in RoomsCapacityList order.
                wnd.RoomCapacityList = new ObservableCollection<int>(from p in RoomsCapacityList select p.Capacity);
                wnd.InitUI();
                wnd.ShowDialog();
                if (wnd.Confirmed)
                {
                    // On confirmation, the chosen start goes to both pickers and the capacity is
                    // reselected by value. FindIndex gives -1 when the value is absent, which
                    // clears the selection, and the list is then refreshed.
                    this.timeInput.SetTime(wnd.SelectedStartTime);
                    this.datePicker.SetDate(wnd.SelectedStartTime);
                    this.CapacityWithAvailabilityComboBox.SelectedIndex =
                        this.RoomsCapacityList.FindIndex(p => { return p.Capacity == wnd.SelectedRoomCapacity; });
                    UpdateAvailableRooms();
                }
            }
            finally
            {
                if (window != null)
                {
                    window.ShowDisableOperateLayer(false);
                }
            }
        }

        private void textBoxConcurrentCount_GotFocus(object sender, RoutedEventArgs e)
        {
            // The placeholder hides on focus and returns on blur only if the box is still empty.
            this.inputConcurrentCountPlaceholder.Visibility = Visibility.Hidden;
        }

        private void textBoxConcurrentCount_LostFocus(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(this.textBoxConcurrentCount.Text))
            {
                this.inputConcurrentCountPlaceholder.Visibility = Visibility.Visible;
            }
        }
        
        private void textBoxConcurrentCount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //4.1.9 当输入法输入时会产生ImeProcessed事件；这个事件不处理，则会把用户之前输入的值会被修改
            if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
            {
                //4.1.8 Space输入键
                e.Handled = true;
            }
        }

        private void textBoxConcurrentCount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //e.Handled = true意味着不调用实际的TextInput方法，会议并发数的输入框就不会显示输入的内容
            //如果Handled设置为false，则不影响用户输入
            e.Handled = false;
            //4.1.1 自己写TextInput值：如果不是0-9则不会显示用户输入的内容
            string source = e.Text;
            // Any character outside '0'..'9' rejects the whole incoming chunk. For example, "12a"
            // is dropped entirely, while "12" is accepted.
            for (int i = 0; i < source.Length; i++)
            {
                char c = source[i];
                if (c < '0' || c > '9')
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Last remaining concurrency count from RalbeVikWebAPI, shown through
        /// textBlockLeftConcurrentCountPrompt.
        /// </summary>
        int LeftConcurrentCount = 0;

        private void UpdateLeftConcurrentCount()
        {
            // Duration and lead time are computed the same way as in UpdateAvailableRooms.
            int hourNum = this.HourSelectList[this.hourSelectComboBox.SelectedIndex];
            int minNum = this.minuteSelectComboBox.Visibility == Visibility.Visible
                ? this.MinuteSelectList[this.minuteSelectComboBox.SelectedIndex]
                : this.MinuteSelectListForEditMeeting[this.minuteSelectComboBoxForEditMeeting.SelectedIndex];
            int meetingDuration = hourNum * 60 + minNum;
            int startLeadTime = this.StartAheadSpanList[StartMeetingAheadComboBox.SelectedIndex];
            string confMeetingNumber = null;
            // In Edit mode the meeting's own number is sent with the query. When scheduling, null
            // is sent.
            if (this.OperateMode == AppointmentControlOperateMode.Edit)
            {
                confMeetingNumber = this.ConfInfo.MeetingNumber;
            }
            LeftConcurrentCount = RalbeVikWebAPI.GetLeftConcurrentCount(
                this.timeInput.SelectedTime, 
                meetingDuration, 
                startLeadTime, 
                confMeetingNumber);
            // The count is passed to the resource template as format argument 0.
            string template = this.TryFindResource("appointment_LeftConcurrentCountPromptTemplate").ToString();
            string leftConcurrentCountPrompt =
                string.Format(template, LeftConcurrentCount);
            this.textBlockLeftConcurrentCountPrompt.Text = leftConcurrentCountPrompt;
        }

        //4.4 各种情况下会议容量信息更新
        private void UpdateMeetingRoomsCapacityInfo()
        {
            // Shared accounts refresh room availability and Concurrent accounts refresh the
            // remaining count. Exclusive accounts make no request.
            if (App.AccountType == AccountType.Shared)
            {
                UpdateAvailableRooms();
            }
            else if (App.AccountType == AccountType.Concurrent)
            {
                UpdateLeftConcurrentCount();
            }
        }
        #endregion //event handlers

        #region ConferenceVideoSetting
        private void CustomWebcastRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            // The custom stream fields are shown only while custom webcast is selected.
            CustomWebcastParameterContainer.Visibility = Visibility.Visible;
        }

        private void CustomWebcastRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            CustomWebcastParameterContainer.Visibility = Visibility.Collapsed;
        }
        private void LiveStreamingFeatureCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Defaults when streaming is turned on: enterprise webcast if the site supports it,
            // otherwise custom webcast if only custom is supported. Unsupported kinds are hidden
            // and unchecked.
            if (App.SupportEnterpriseWebcast)
            {
                EnterpriseWebcastRadioBtn.Visibility = Visibility.Visible;
                EnterpriseWebcastRadioBtn.IsChecked = true;
                CustomWebcastRadioBtn.IsChecked = false;
            }
            else
            {
                EnterpriseWebcastRadioBtn.Visibility = Visibility.Collapsed;
                EnterpriseWebcastRadioBtn.IsChecked = false;
            }

            if (App.SupportCustomWebcast)
            {
                CustomWebcastRadioBtn.Visibility = Visibility.Visible;
                //如果自定义直播是可用的而企业直播是不可用的，则默认勾选前者
                if (App.SupportEnterpriseWebcast == false)
                {
                    CustomWebcastRadioBtn.IsChecked = true;
                }
            }
            else
            {
                CustomWebcastRadioBtn.Visibility = Visibility.Collapsed;
                CustomWebcastRadioBtn.IsChecked = false;
            }
        }

        private void LiveStreamingFeatureCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Turning streaming off unchecks custom webcast and hides both kinds and the custom
            // fields. okBtn_Click then clears every webcast value, because the feature box is
            // unchecked.
            CustomWebcastRadioBtn.IsChecked = false;
            EnterpriseWebcastRadioBtn.Visibility = Visibility.Collapsed;
            CustomWebcastRadioBtn.Visibility = Visibility.Collapsed;
            CustomWebcastParameterContainer.Visibility = Visibility.Collapsed;
        }

        private void StreamServerAddressTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //4.1.9 当输入法输入时会产生ImeProcessed事件；这个事件不处理，则会把用户之前输入的值会被修改
            if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
            {
                //4.1.8 Space输入键
                e.Handled = true;
            }
        }

        private void LiveStreamKeyPasswordBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //4.1.9 当输入法输入时会产生ImeProcessed事件；这个事件不处理，则会把用户之前输入的值会被修改
            if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
            {
                //4.1.8 Space输入键
                e.Handled = true;
            }
        }

        private void LiveStreamKeyTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //4.1.9 当输入法输入时会产生ImeProcessed事件；这个事件不处理，则会把用户之前输入的值会被修改
            if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
            {
                //4.1.8 Space输入键
                e.Handled = true;
            }
        }

        private void WebcastWatchUrlTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //4.1.9 当输入法输入时会产生ImeProcessed事件；这个事件不处理，则会把用户之前输入的值会被修改
            if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
            {
                //4.1.8 Space输入键
                e.Handled = true;
            }
        }

        private void ShowStreamSecretBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copies the password box's key into the plain box before swapping, so the box being
            // shown holds the current key.
            this.StreamKeyTextBox.Text = this.StreamKeyPasswordBox.Password;

            this.StreamKeyPasswordBox.Visibility = Visibility.Hidden;
            this.StreamKeyTextBox.Visibility = Visibility.Visible;
            this.ShowStreamKeyBtn.Visibility = Visibility.Hidden;
            this.HideStreamKeyBtn.Visibility = Visibility.Visible;
            this.StreamKeyTextBox.Focus();
        }

        private void HideStreamSecretBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copies back when hiding again. okBtn_Click reads whichever of the two boxes is
            // visible.
            this.StreamKeyPasswordBox.Password = this.StreamKeyTextBox.Text;

            this.StreamKeyTextBox.Visibility = Visibility.Hidden;
            this.StreamKeyPasswordBox.Visibility = Visibility.Visible;
            this.HideStreamKeyBtn.Visibility = Visibility.Hidden;
            this.ShowStreamKeyBtn.Visibility = Visibility.Visible;
            this.StreamKeyPasswordBox.Focus();
        }
        #endregion

        private class RoomComparer : IComparer<RoomBasicDataModel>
        {
            #region IComparer<RoomBasicDataModel> 成员

            public int Compare(RoomBasicDataModel d1, RoomBasicDataModel d2)
            {
                // Orders rooms by RoomParties ascending, so smaller rooms come first in the list
                // handed to AvailableTimeWindow.
                return d1.RoomParties.CompareTo(d2.RoomParties);
            }

            #endregion //IComparer<RoomBasicDataModel> 成员
        }//~end of class
    }//~end of class
}//~end of namespace

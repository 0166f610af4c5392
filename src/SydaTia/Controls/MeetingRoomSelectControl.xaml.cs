/*
 * Finds meeting rooms for a time window and shows one entry per room, with that room's bookings in
 * a time picker. A search stores its parameters and runs the service call on a background task. It
 * then rebuilds the list on the UI thread through the dispatcher and updates the paging bar,
 * ending a new search with a refresh action and a page change with PageChanged. The stored
 * parameters are reused whenever the paging bar changes page. Selecting time in one room's picker
 * clears the others, and clicking a room's button reports the room and its picked period through
 * MeetingRoomSelected.
 */
using SydaTia.Models.Response;
using SydaTia.ServiceLogic;
using SydaTia.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SydaTia.Controls
{
    /// <summary>
    /// MeetingRoomSelectControl.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingRoomSelectControl : UserControl
    {
        public MeetingRoomSelectControl()
        {
            BizDebugger.Instance.Debug("Start init MeetingRoomSelectControl");
            InitializeComponent();
            this.ExpectedTime = DateTime.Now;
            this.Duration = 0;
        }

        /// <summary>
        /// 查询会议室
        /// </summary>
        /// <param name="theStartTime">检索时间段的起始时间</param>
        /// <param name="expectedTime">预计召开时间</param>
        /// <param name="duration">预计会议时长</param>
        /// <param name="participantNumber">预计参会人数</param>
        public List<Appointment> SearchMeetingRooms(DateTime theStartTime, DateTime expectedTime, int duration, int participantNumber)
        {
            // Stored so that later page changes repeat the same query.
            this.StartTime = theStartTime;
            this.ExpectedTime = expectedTime;
            this.Duration = duration;
            this.ParticipantNumber = participantNumber;
            // Runs on the UI thread after the rebuild. It resets the paging bar and scrolls each
            // room's picker to the search start if that is today, otherwise to 08:00 of that day;
            // a search from midnight on 3 June, when that is not today, scrolls to 3 June 08:00.
            Action refreshUI = () =>
            {
                this.pagingBar.ResetPagingInfo();
                foreach (var item in this.meetingList.Children)
                {
                    if (item is MeetingItemControl)
                    {
                        DateTime scrollTime = theStartTime.Date;
                        if (theStartTime.Date != DateTime.Today)
                        {
                            scrollTime = scrollTime.Date.AddHours(8);
                        }
                        else
                        {
                            scrollTime = theStartTime;
                        }
                        (item as MeetingItemControl).timePicker.GenerateTimes(scrollTime, true);
                    }
                }
            };
            // Returns null, because the rooms only reach the screen once the background work
            // finishes.
            return this.GetAppointments(this.StartTime, this.ExpectedTime, this.Duration, this.ParticipantNumber, refreshUI: refreshUI);
        }

        public DateTime StartTime { get; set; }

        /// <summary>
        /// 预计召开时间
        /// </summary>
        public DateTime ExpectedTime { get; set; }

        /// <summary>
        /// 会议时长（分钟）
        /// </summary>
        public int Duration { get; set; }

        /// <summary>
        /// 会议人数
        /// </summary>
        public int ParticipantNumber { get; set; }

        #region 从服务器获取会议室列表

        /// <summary>
        /// 检索查询会议室。
        /// </summary>
        /// <param name="startTime">检索时间段的起始时间</param>
        /// <param name="expectedTime">预计召开时间</param>
        /// <param name="duration">预计会议时长</param>
        /// <param name="participantNumber">会议人数</param>
        /// <param name="pageIndex">第几页</param>
        /// <param name="refreshUI">刷新界面的操作</param>
        public List<Appointment> GetAppointments(DateTime startTime, DateTime expectedTime, int duration, int participantNumber, int pageIndex = 1, Action refreshUI = null)
        {
            // Packs the arguments into one object so they can travel as the task's state;
            // pageIndex defaults to 1 for a new search.
            RoomListParameterModel model = new RoomListParameterModel
            {
                StartTime = startTime,
                ExpectedTime = expectedTime,
                Duration = duration,
                ParticipantNumber = participantNumber,
                PageIndex = pageIndex,
                NumberPerPage = this.NumberPerPage,
                RefreshUIAction = refreshUI
            };
            // The service call runs on a thread-pool task, and this method returns null at once
            // without waiting for it.
            System.Threading.Tasks.Task.Factory.StartNew((Object theModel) =>
            {
                if (theModel is RoomListParameterModel)
                {
                    RoomListParameterModel para = theModel as RoomListParameterModel;
                    this.GetAppointments(para);
                }
            }, model);
            return null;
        }

        /// <summary>
        /// Runs on the background task, so the service call blocks only that thread. Everything
        /// that touches controls is queued to the dispatcher, because WPF elements may only be
        /// created and changed on the UI thread.
        /// </summary>
        public List<Appointment> GetAppointments(RoomListParameterModel model)
        {
            ServiceLogic.ConferenceService conferenceService = new ServiceLogic.ConferenceService();
            var meetingRooms = conferenceService.GetRoomsAndConfs(model.StartTime, model.ExpectedTime, model.Duration, model.PageIndex, model.NumberPerPage, model.ParticipantNumber);
            List<MeetingRoom> meetingRoomList = new List<MeetingRoom>();
            // allAppointment is filled inside the queued work, so the list returned below is still
            // empty when this method returns and gains its items later on the UI thread.
            List<Appointment> allAppointment = new List<Appointment>();
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Old entries are removed even when the response is null or empty, which leaves
                // the list blank.
                this.meetingList.Children.Clear();
                if (meetingRooms != null && meetingRooms.Data != null && meetingRooms.Data.Any())
                {
                    ObservableCollection<Appointment> appointments;
                    MeetingRoom thisRoom = null;
                    Appointment meeting = null;
                    foreach (var theRoom in meetingRooms.Data)
                    {
                        thisRoom = new MeetingRoom
                        {
                            ID = theRoom.RoomId,
                            Name = theRoom.RoomName,
                            SeatNumber = theRoom.RoomParties,
                        };

                        if (theRoom.Confs.Any())
                        {
                            appointments = new ObservableCollection<Appointment>();
                            foreach (var detail in theRoom.Confs)
                            {
                                // Each booking ends at its start plus its duration in minutes, so
                                // 09:00 with 90 becomes 10:30. Rooms without bookings keep
                                // whatever AppointmentList a new MeetingRoom has.
                                meeting = new Appointment
                                {
                                    StartTime = detail.StartTime,
                                    EndTime = detail.StartTime.AddMinutes(detail.Duration),
                                    ConfName = detail.ConfName,
                                    HostName = detail.HostName,
                                    IsMe = detail.IsMe
                                };
                                appointments.Add(meeting);
                                allAppointment.Add(meeting);
                            }
                            thisRoom.AppointmentList = appointments;
                        }

                        MeetingItemControl item = new MeetingItemControl
                        {
                            DataContext = thisRoom
                        };
                        // The picker gets its own copy of the room's bookings and reports
                        // selections back here, so only one room holds a selection.
                        item.timePicker.AppointmentList = new ObservableCollection<Appointment>(thisRoom.AppointmentList);
                        item.timePicker.ParentScroll = this.scrollViewer;
                        item.timePicker.SelectedTimeBlockChangedWithSender += TimePicker_SelectedTimeBlockChanged;
                        this.meetingList.Children.Add(item);
                        meetingRoomList.Add(thisRoom);
                    }
                    // MeetingRoomList is replaced only when rooms came back; an empty result
                    // leaves the previous list, which the page-change guard checks.
                    this.MeetingRoomList = new ObservableCollection<MeetingRoom>(meetingRoomList);
                    this.scrollViewer.ScrollToTop();
                }
                // Page count and total are taken from any non-null response, even one without
                // rooms.
                if (meetingRooms != null)
                {
                    this.pagingBar.PageCount = meetingRooms.TotalPage;
                    this.pagingBar.TotalNumber = meetingRooms.TotalNumber;
                }
                // A new search passes a refresh action and gets no PageChanged. A page change
                // passes none and raises PageChanged with the bookings of every room on the page.
                if (model.RefreshUIAction != null)
                {
                    model.RefreshUIAction();
                    return;
                }
                if (this.PageChanged != null)
                {
                    this.PageChanged(allAppointment);
                }
            }));
            return allAppointment;
        }

        /// <summary>
        /// Carries one query's arguments, and the UI action to run afterwards, from the caller to
        /// the background task.
        /// </summary>
        public class RoomListParameterModel
        {
            /// <summary>
            /// 检索时间段的起始时间
            /// </summary>
            public DateTime StartTime { get; set; }

            /// <summary>
            /// 预计召开时间
            /// </summary>
            public DateTime ExpectedTime { get; set; }
            public int Duration { get; set; }
            public int ParticipantNumber { get; set; }
            public int PageIndex { get; set; }
            public int NumberPerPage { get; set; }

            public Action RefreshUIAction { get; set; }
        }

        #endregion

        /// <summary>
        /// Rooms requested per page, 2 unless set otherwise.
        /// </summary>
        public int NumberPerPage
        {
            get { return (int)GetValue(NumberPerPageProperty); }
            set { SetValue(NumberPerPageProperty, value); }
        }
        public ObservableCollection<MeetingRoom> MeetingRoomList
        {
            get { return (ObservableCollection<MeetingRoom>)GetValue(MeetingRoomListProperty); }
            set { SetValue(MeetingRoomListProperty, value); }
        }

        public event Action<MeetingRoom, List<DateTime>, DateTime> MeetingRoomSelected;

        /// <summary>
        /// Keeps a single selection across rooms by clearing every other picker that holds a
        /// selected period; the sender keeps its own.
        /// </summary>
        private void TimePicker_SelectedTimeBlockChanged(DateTime startTime, DateTime endTime, TimePicker sender)
        {
            foreach (var item in this.meetingList.Children)
            {
                if (item is MeetingItemControl)
                {
                    var control = item as MeetingItemControl;
                    if (control.timePicker != sender)
                    {
                        if (control.timePicker.SelectionPeriod.Any())
                        {
                            control.timePicker.ClearSelectionPeriod(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignored until a search has loaded rooms. The bar's index is shifted by one, so index 0
        /// asks for pageIndex 1, the first page a new search requests. No refresh action is passed,
        /// so the rebuild ends by raising PageChanged.
        /// </summary>
        private void pagingBar_CurrentPagingNumberChanged(Int32 currentPageIndex)
        {
            if (this.MeetingRoomList == null || this.MeetingRoomList.Count == 0)
            {
                return;
            }
            if (this.BeforePageChanged != null)
            {
                this.BeforePageChanged();
            }
            this.GetAppointments(this.StartTime, this.ExpectedTime, this.Duration, this.ParticipantNumber, pageIndex: currentPageIndex + 1);
        }

        public event Action BeforePageChanged;
        public event Action<List<Appointment>> PageChanged;

        #region 工具方法

        /// <summary>
        /// Fetches one room's bookings synchronously on the calling thread and turns each into an
        /// Appointment ending at its start plus its duration in minutes; nothing on screen changes.
        /// </summary>
        public List<Appointment> GetAppointmentsByRoomId(int roomId, DateTime expectedTime)
        {
            List<Appointment> appointments = new List<Appointment>();
            var confs = App.ConferenceService.GetRoomConfs(roomId.ToString(), expectedTime);
            foreach (var detail in confs)
            {
                Appointment meeting = new Appointment
                {
                    StartTime = detail.StartTime,
                    EndTime = detail.StartTime.AddMinutes(detail.Duration),
                    ConfName = detail.ConfName,
                    HostName=detail.HostName
                };
                appointments.Add(meeting);
            }
            return appointments;
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// Only a button named meetingListItemBtn whose Tag is a MeetingRoom counts, and nothing is
        /// computed when no handler is attached to MeetingRoomSelected.
        /// </summary>
        private void meetingList_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Button)
            {
                var button = e.OriginalSource as Button;
                if (button.Name == "meetingListItemBtn")
                {
                    if (button.Tag != null && button.Tag is MeetingRoom)
                    {
                        if (this.MeetingRoomSelected != null)
                        {
                            // Finds the entry that owns the clicked button so that its picker's
                            // selected period and StartTime can be passed along with the room.
                            var itemControl = this.meetingList.Children.OfType<MeetingItemControl>().First(c => c.meetingListItemBtn == button);
                            var selectedPeriod = itemControl.timePicker.SelectionPeriod;
                            var periodStartTime = itemControl.timePicker.StartTime;

                            this.MeetingRoomSelected(button.Tag as MeetingRoom, selectedPeriod, periodStartTime);
                        }
                    }
                }
            }
        }

        #endregion

        public static readonly DependencyProperty NumberPerPageProperty = DependencyProperty.Register("NumberPerPage", typeof(int), typeof(MeetingRoomSelectControl), new PropertyMetadata(2));
        /// <summary>
        /// The default list is one instance in the metadata, shared by all controls of this type
        /// until a search assigns a new one.
        /// </summary>
        public static readonly DependencyProperty MeetingRoomListProperty = DependencyProperty.Register("MeetingRoomList", typeof(ObservableCollection<MeetingRoom>), typeof(MeetingRoomSelectControl), new PropertyMetadata(new ObservableCollection<MeetingRoom>()));
    }
}

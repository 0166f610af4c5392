/*
 * Offers a day's 48 half-hour meeting start times as toggle buttons and lets the user pick one.
 * The caller sets ScheduleDate, MeetingDuration, StartAhead, RoomList, RoomCapacityList and
 * SelectedRoomCapacity, then calls InitUI to fill the prompt text and the capacity list. On a
 * capacity change, RoomCapacityTypeInSite_SelectionChanged first resets every button to visible,
 * unchecked and disabled. It then enables the slots some matching room can host, disables those
 * that clash with the user's own meetings, and collapses those already past. Checking a button
 * fills SelectedStartTime and enables OK; OK and Cancel set Confirmed, close the window and
 * reactivate the owner.
 */
using SydaTia.Models.Response;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Linq;
using NLog;

namespace SydaTia
{
    /// <summary>
    /// 会议可用开始时间选择窗口
    /// </summary>
    public partial class AvailableTimeWindow : Window
    {

        # region [变量定义]

        /// <summary>
        /// 会议开始时间选择按钮对象索引
        /// </summary>
        private Dictionary<string, ToggleButton> SelectButtonDictionary;

        /// <summary>
        /// 前一次选择的会议开始时间选择按钮对象
        /// </summary>
        private ToggleButton prevSelectBtn;

        /// <summary>
        /// 会议开始时间选择按钮名字前缀
        /// </summary>
        private string SelectBtnNamePrefix = "SelectBtn";

        /// <summary>
        /// A candidate or occupied span; IsTimePeriodIntersect treats it as half-open, so an end
        /// equal to another start is not a clash.
        /// </summary>
        private struct TimePeriod
        {
            public DateTime StartTime;
            public DateTime EndTime;
        }

        # endregion

        /// <summary>
        /// Minutes added before each candidate start when checking conflicts, mirroring how an
        /// existing meeting's BeforeTime widens its occupied span.
        /// </summary>
        public int StartAhead { get; set; }

        public DateTime ScheduleDate { get; set; }

        public TimeSpan MeetingDuration { get; set; }
        
        # region [初始化]
        /// <summary>
        /// 构造函数
        /// </summary>
        public AvailableTimeWindow()
        {
            this.InitializeComponent();
            InitSelectBtnList();
        }

        /// <summary>
        /// 初始化时间列表
        /// </summary>
        private void InitSelectBtnList()
        {
            // The 48 entries below run from 00:00 to 23:30 in 30-minute steps, matching the loop
            // counter i in the slot code (key time = i × 30 minutes).
            this.SelectButtonDictionary = new Dictionary<string, ToggleButton>();

            SelectButtonDictionary.Add("SelectBtn0000", this.SelectBtn0000);
            SelectButtonDictionary.Add("SelectBtn0030", this.SelectBtn0030);
            SelectButtonDictionary.Add("SelectBtn0100", this.SelectBtn0100);
            SelectButtonDictionary.Add("SelectBtn0130", this.SelectBtn0130);
            SelectButtonDictionary.Add("SelectBtn0200", this.SelectBtn0200);
            SelectButtonDictionary.Add("SelectBtn0230", this.SelectBtn0230);
            SelectButtonDictionary.Add("SelectBtn0300", this.SelectBtn0300);
            SelectButtonDictionary.Add("SelectBtn0330", this.SelectBtn0330);
            SelectButtonDictionary.Add("SelectBtn0400", this.SelectBtn0400);
            SelectButtonDictionary.Add("SelectBtn0430", this.SelectBtn0430);
            SelectButtonDictionary.Add("SelectBtn0500", this.SelectBtn0500);
            SelectButtonDictionary.Add("SelectBtn0530", this.SelectBtn0530);
            SelectButtonDictionary.Add("SelectBtn0600", this.SelectBtn0600);
            SelectButtonDictionary.Add("SelectBtn0630", this.SelectBtn0630);
            SelectButtonDictionary.Add("SelectBtn0700", this.SelectBtn0700);
            SelectButtonDictionary.Add("SelectBtn0730", this.SelectBtn0730);
            SelectButtonDictionary.Add("SelectBtn0800", this.SelectBtn0800);
            SelectButtonDictionary.Add("SelectBtn0830", this.SelectBtn0830);
            SelectButtonDictionary.Add("SelectBtn0900", this.SelectBtn0900);
            SelectButtonDictionary.Add("SelectBtn0930", this.SelectBtn0930);
            SelectButtonDictionary.Add("SelectBtn1000", this.SelectBtn1000);
            SelectButtonDictionary.Add("SelectBtn1030", this.SelectBtn1030);
            SelectButtonDictionary.Add("SelectBtn1100", this.SelectBtn1100);
            SelectButtonDictionary.Add("SelectBtn1130", this.SelectBtn1130);
            SelectButtonDictionary.Add("SelectBtn1200", this.SelectBtn1200);
            SelectButtonDictionary.Add("SelectBtn1230", this.SelectBtn1230);
            SelectButtonDictionary.Add("SelectBtn1300", this.SelectBtn1300);
            SelectButtonDictionary.Add("SelectBtn1330", this.SelectBtn1330);
            SelectButtonDictionary.Add("SelectBtn1400", this.SelectBtn1400);
            SelectButtonDictionary.Add("SelectBtn1430", this.SelectBtn1430);
            SelectButtonDictionary.Add("SelectBtn1500", this.SelectBtn1500);
            SelectButtonDictionary.Add("SelectBtn1530", this.SelectBtn1530);
            SelectButtonDictionary.Add("SelectBtn1600", this.SelectBtn1600);
            SelectButtonDictionary.Add("SelectBtn1630", this.SelectBtn1630);
            SelectButtonDictionary.Add("SelectBtn1700", this.SelectBtn1700);
            SelectButtonDictionary.Add("SelectBtn1730", this.SelectBtn1730);
            SelectButtonDictionary.Add("SelectBtn1800", this.SelectBtn1800);
            SelectButtonDictionary.Add("SelectBtn1830", this.SelectBtn1830);
            SelectButtonDictionary.Add("SelectBtn1900", this.SelectBtn1900);
            SelectButtonDictionary.Add("SelectBtn1930", this.SelectBtn1930);
            SelectButtonDictionary.Add("SelectBtn2000", this.SelectBtn2000);
            SelectButtonDictionary.Add("SelectBtn2030", this.SelectBtn2030);
            SelectButtonDictionary.Add("SelectBtn2100", this.SelectBtn2100);
            SelectButtonDictionary.Add("SelectBtn2130", this.SelectBtn2130);
            SelectButtonDictionary.Add("SelectBtn2200", this.SelectBtn2200);
            SelectButtonDictionary.Add("SelectBtn2230", this.SelectBtn2230);
            SelectButtonDictionary.Add("SelectBtn2300", this.SelectBtn2300);
            SelectButtonDictionary.Add("SelectBtn2330", this.SelectBtn2330);
        }

        /// <summary>
        /// 初始化会议开始时间列表状态
        /// </summary>
        private void InitSelectBtnState()
        {
            // CalcAvailableStartTime only switches buttons on where a room fits, so every slot
            // must start disabled; visibility is restored here because HidePassedTimeSelectBtn may
            // have collapsed buttons on an earlier pass.
            foreach (ToggleButton btn in SelectButtonDictionary.Values)
            {
                btn.Visibility = System.Windows.Visibility.Visible;
                btn.IsChecked = false;
                btn.IsEnabled = false;
            }
        }

        /// <summary>
        /// 界面初始化
        /// </summary>
        public void InitUI()
        {
            string strDuration;
            string strUnitHour = App.Current.TryFindResource("AvailableTimeWindow_Hour").ToString();
            string strUnitMinute = App.Current.TryFindResource("AvailableTimeWindow_Minute").ToString();
            // Example: 90 minutes gives "1" + hour unit + "30" + minute unit, 60 minutes gives
            // only "1" + hour unit, and 45 minutes gives "45" + minute unit.
            if (MeetingDuration.Hours > 0)
            {
                if (MeetingDuration.Minutes > 0)
                {
                    strDuration = MeetingDuration.Hours.ToString() + strUnitHour + MeetingDuration.Minutes.ToString() + strUnitMinute;
                }
                else
                {
                    strDuration = MeetingDuration.Hours.ToString() + strUnitHour;
                }
            }
            else
            {
                strDuration = MeetingDuration.Minutes.ToString() + strUnitMinute;
            }
            

            // Only the exact setting "zh-cn" shows the Chinese prompt layer; any other culture
            // value shows the English one.
            if (Properties.Settings.Default.Culture == "zh-cn")
            {
                this.AvailableTimesPromptLayer_zh.Visibility = Visibility.Visible;
                this.AvailableTimesPromptLayer_en.Visibility = Visibility.Hidden;
                this.MeetingDurationTextBlock_zh.Text = strDuration;
                this.MeetingCapacityTextBlock_zh.Text = this.SelectedRoomCapacity.ToString();
            }
            else
            {
                this.AvailableTimesPromptLayer_zh.Visibility = Visibility.Hidden;
                this.AvailableTimesPromptLayer_en.Visibility = Visibility.Visible;
                this.MeetingDurationTextBlock_en.Text = strDuration;
                this.MeetingCapacityTextBlock_en.Text = this.SelectedRoomCapacity.ToString();
            }


            this.RoomCapacityTypesInSite.ItemsSource = this.RoomCapacityList;
            // If SelectedRoomCapacity is not in the list, IndexOf returns -1 and the combo box
            // keeps its current selection.
            int idx = this.RoomCapacityList.IndexOf(this.SelectedRoomCapacity);

            if (idx >= 0)
            {
                this.RoomCapacityTypesInSite.SelectedIndex = idx;
            }
          
        }
        # endregion

        # region [可用时间段算法]
        /// <summary>
        /// 计算可用会议开始时间段，通过改变会场筛选项更新会议开始时间列表
        /// </summary>
        private void CalcAvailableStartTime()
        {
            //筛选符合会场筛选项容纳人数的会议室列表
            IEnumerable<RoomBasicMeetingListDataModel> roomList_match_room_capacity;

            // The LINQ query is deferred, so it is evaluated again each time the loop below
            // enumerates it, once per slot, against the current RoomList and SelectedRoomCapacity.
            roomList_match_room_capacity = from p in RoomList where p.RoomParties == SelectedRoomCapacity select p;

            //可行开始时间起点
            DateTime baseTime = new DateTime(ScheduleDate.Year, ScheduleDate.Month, ScheduleDate.Day);

            for (int i = 0; i < 48; i++)
            {
                //初始化时间结构
                TimePeriod selectTimePeriod = new TimePeriod();
                // Example: i = 19 gives 09:30; with a 60-minute duration the end is 10:30, and
                // with StartAhead = 15 the start then moves to 09:15, so the checked span is
                // 09:15–10:30.
                selectTimePeriod.StartTime = baseTime.AddMinutes(i * 30);
                selectTimePeriod.EndTime = selectTimePeriod.StartTime.Add(MeetingDuration);
                //时间段延长
                selectTimePeriod.StartTime = selectTimePeriod.StartTime.AddMinutes(-StartAhead);
                //是否已将所有选择按钮设置为可用
                Boolean allSelectBtnEnabled = false;

                // One free room is enough: the first room whose meetings all clear the span
                // enables the slot and stops the room loop.
                foreach (RoomBasicMeetingListDataModel r in roomList_match_room_capacity)
                {
                    //如果会议室列表无会议，则所有的时间段选择按钮均可设置为可用
                    if (r.Confs.Count == 0)
                    {
                        // A capacity-matching room with no meetings can host any slot, so all 48
                        // buttons are enabled and the outer loop ends after this slot.
                        SetAllSelectBtnEnabled();
                        //所有时间均可选，结束循环。
                        allSelectBtnEnabled = true;
                        break;
                    }

                    //会议计数器
                    int meetingCounter = 0;

                    foreach (MeetingBasicDataModel m in r.Confs)
                    {
                        //初始化时间结构
                        TimePeriod occupiedTimePeriod = new TimePeriod();
                        // An existing meeting occupies BeforeTime minutes before its start through
                        // Duration minutes after it; both are added as minutes.
                        occupiedTimePeriod.StartTime = m.StartTime.AddMinutes(-m.BeforeTime);
                        occupiedTimePeriod.EndTime = m.StartTime.AddMinutes(m.Duration);

                        //如果该选择项与会议室已有会议冲突，则跳出当前会议室的会议循环
                        if (IsTimePeriodIntersect(selectTimePeriod, occupiedTimePeriod))
                        {
                            break;
                        }
                        meetingCounter++;
                    }

                    // The counter reaches the meeting count only when the inner loop ran to the
                    // end without a clash; a break leaves it short and the next room is tried.
                    if (meetingCounter == r.Confs.Count)
                    {
                        TimeSpan selectTimeSpan = TimeSpan.FromMinutes(i * 30);
                        // Example: i = 19 gives 570 minutes, which is 9 hours 30 minutes, so the
                        // name is "SelectBtn0930".
                        string selectBtnName = SelectBtnNamePrefix + String.Format("{0:D2}{1:D2}", selectTimeSpan.Hours, selectTimeSpan.Minutes);
                        SetSelectBtnEnabledState(selectBtnName, true);
                        break;                          //匹配到可用的会议室，跳出会议室循环
                    }
                }

                if (allSelectBtnEnabled)
                {
                    break;
                }

            }

            //收集本人参加的会议
            List<MeetingBasicDataModel> myMeetingList = new List<MeetingBasicDataModel>();

            // The user's own meetings are gathered from every room in RoomList, not just those
            // matching the chosen capacity, since a personal clash applies whatever room is
            // booked.
            foreach (RoomBasicMeetingListDataModel r in RoomList)
            {
                foreach (MeetingBasicDataModel m in r.Confs)
                {
                    if (m.IsMe)
                    {
                        myMeetingList.Add(m);
                    }
                }
            }

            //与本人参加的会议冲突的时间段设置为不可用
            for (int i = 0; i < 48; i++)
            {
                // This second pass runs after the room pass, so disabling a slot here overrides
                // any enabling above, including the all-enabled case.
                TimePeriod selectTimePeriod = new TimePeriod();
                selectTimePeriod.StartTime = baseTime.AddMinutes(i * 30);
                selectTimePeriod.EndTime = selectTimePeriod.StartTime.Add(MeetingDuration);
                selectTimePeriod.StartTime = selectTimePeriod.StartTime.AddMinutes(-StartAhead);

                foreach (MeetingBasicDataModel m in myMeetingList)
                {
                    TimePeriod occupiedTimePeriod = new TimePeriod();
                    occupiedTimePeriod.StartTime = m.StartTime.AddMinutes(-m.BeforeTime);
                    occupiedTimePeriod.EndTime = m.StartTime.AddMinutes(m.Duration);

                    if (IsTimePeriodIntersect(selectTimePeriod, occupiedTimePeriod))
                    {
                        TimeSpan selectTimeSpan = TimeSpan.FromMinutes(i * 30);
                        string selectBtnName = SelectBtnNamePrefix + String.Format("{0:D2}{1:D2}", selectTimeSpan.Hours, selectTimeSpan.Minutes);
                        SetSelectBtnEnabledState(selectBtnName, false);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 屏蔽已过去的会议开始时间
        /// </summary>
        private void HidePassedTimeSelectBtn()
        {
            // Slots ascend in time, so the loop collapses each past slot and stops at the first
            // future one. A past ScheduleDate collapses all 48, and a future date collapses none.
            DateTime baseTime = new DateTime(ScheduleDate.Year, ScheduleDate.Month, ScheduleDate.Day);

            for (int i = 0; i < 48; i++)
            {
                //通过选中的页面时间判断
                if (baseTime.AddMinutes(i * 30) <= DateTime.Now)
                {
                    TimeSpan selectTimeSpan = TimeSpan.FromMinutes(i * 30);
                    string selectBtnName = SelectBtnNamePrefix + String.Format("{0:D2}{1:D2}", selectTimeSpan.Hours, selectTimeSpan.Minutes);
                    SetSelectBtnVisibleState(selectBtnName, false);
                }
                else
                {
                    break;
                }
            }
        }
        
        
        # endregion

        # region [事件处理]

        /// <summary>
        /// 关闭窗口按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseWindowBtn_Click(object sender, RoutedEventArgs e)
        {
            // The owner is read before Close so it can still be reactivated after the window has
            // gone.
            Window ownerWnd = this.Owner;

            Close();

            if (ownerWnd != null)
            {
                ownerWnd.Activate();
            }
        }

        /// <summary>
        /// 会场容纳人数改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RoomCapacityTypeInSite_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SelectedRoomCapacity = RoomCapacityList[RoomCapacityTypesInSite.SelectedIndex];

            //重新设置会议可用开始时间
            InitSelectBtnState();
            // Order matters: the reset must come first because the calculation only enables and
            // disables, and hiding passed slots last keeps them collapsed whatever their enabled
            // state.
            CalcAvailableStartTime();
            HidePassedTimeSelectBtn();

            //给会议筛选条件显示区赋新值
            this.MeetingCapacityTextBlock_zh.Text = this.SelectedRoomCapacity.ToString();
            this.MeetingCapacityTextBlock_en.Text = this.SelectedRoomCapacity.ToString();

            // The reset above unchecks every button, so no start time is chosen until the user
            // checks one again; SelectedStartTime still holds any earlier value.
            OkBtn.IsEnabled = false;

        }

        /// <summary>
        /// Read by the caller after the window closes; true only when the window was closed through
        /// OK.
        /// </summary>
        public Boolean Confirmed { get; set; }

        public ObservableCollection<Int32> RoomCapacityList { get; set; }

        public Int32 SelectedRoomCapacity { get; set; }

        public DateTime SelectedStartTime { get; set; }

        public List<RoomBasicMeetingListDataModel> RoomList { get; set; }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Confirmed = true;
            // The close handler ignores its arguments, so nulls are passed.
            this.CloseWindowBtn_Click(null, null);
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Confirmed = false;
            this.CloseWindowBtn_Click(null, null);
        }
        # endregion

        # region [界面功能]

        /// <summary>
        /// 判断2个时间段是否有交集
        /// </summary>
        /// <param name="p1">时间段1</param>
        /// <param name="p2">时间段2</param>
        /// <returns></returns>
        private static Boolean IsTimePeriodIntersect(TimePeriod p1, TimePeriod p2)
        {
            // Spans that only touch do not intersect. Example: a slot ending at 10:00 and a
            // meeting whose occupied span starts at 10:00 returns false.
            if (p1.StartTime >= p2.EndTime || p1.EndTime <= p2.StartTime)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 设置按钮可用状态
        /// </summary>
        /// <param name="strBtnName">按钮名字</param>
        /// <param name="bEnabled">是否可用</param>
        private void SetSelectBtnEnabledState(string strBtnName, Boolean bEnabled)
        {
            ToggleButton toggleBtn;
            // A name with no matching key is ignored, so a time outside the 48 slots changes
            // nothing.
            if (this.SelectButtonDictionary.TryGetValue(strBtnName, out toggleBtn))
            {
                toggleBtn.IsEnabled = bEnabled;
            }
        }

        /// <summary>
        /// 设置按钮可见状态
        /// </summary>
        /// <param name="strBtnName">按钮名字</param>
        /// <param name="bVisible">是否可见</param>
        private void SetSelectBtnVisibleState(string strBtnName, Boolean bVisible)
        {
            ToggleButton toggleBtn;
            if (this.SelectButtonDictionary.TryGetValue(strBtnName, out toggleBtn))
            {
                if (bVisible)
                {
                    toggleBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    // Collapsed removes the button from layout, so passed slots take no space in
                    // the list, unlike Hidden.
                    toggleBtn.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 设置所有选择按钮为可用
        /// </summary>
        private void SetAllSelectBtnEnabled()
        {
            foreach (ToggleButton btn in SelectButtonDictionary.Values)
            {
                btn.IsEnabled = true;
            }
        }
        # endregion
        
        /// <summary>
        /// 会议开始时间列表选择按钮选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton)
            {
                ToggleButton toggleBtn = sender as ToggleButton;

                if (toggleBtn.Name.StartsWith(SelectBtnNamePrefix))
                {
                    // Example: "SelectBtn1430" leaves "1430", giving hour 14 and minute 30 on the
                    // ScheduleDate day; a button whose name lacks the prefix still becomes the
                    // current selection but leaves SelectedStartTime unchanged.
                    string strTime = toggleBtn.Name.Substring(SelectBtnNamePrefix.Length);
                    int selectHour = Int32.Parse(strTime.Substring(0, 2));
                    int selectMinute = Int32.Parse(strTime.Substring(2, 2));

                    SelectedStartTime = new DateTime(ScheduleDate.Year, ScheduleDate.Month, ScheduleDate.Day, selectHour, selectMinute, 0);
                }

                if (prevSelectBtn != null)
                {
                    // If unchecking the previous button runs SelectBtn_Unchecked, that clears
                    // prevSelectBtn and disables OK, so the two assignments below must come after
                    // this line to restore them for the new button.
                    prevSelectBtn.IsChecked = false;
                }

                prevSelectBtn = toggleBtn;

                this.OkBtn.IsEnabled = true;              //激活确定按钮
            }

        }

        /// <summary>
        /// 会议开始时间列表选择按钮取消选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking the current choice leaves nothing selected, so OK is disabled until
            // another button is checked; SelectedStartTime keeps its last value.
            prevSelectBtn = null;

            this.OkBtn.IsEnabled = false;              //禁用确定按钮
        }



    }
}

/*
 * Shows a live list of outgoing meeting calls whose row buttons cancel or redial a call through
 * MeetingCallBusiness and log each action. Each button carries its MeetingCallStatusListItemModel
 * in Tag, which is how the handlers find the call to act on. A redial can be refused when the
 * meeting is full, and the refusal appears as a floating tip that a shared DispatcherTimer hides.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SydaTia.ViewModels;
using FenreVio;
using System.Windows.Threading;

namespace SydaTia
{
    /// <summary>
    /// CallStatusListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CallStatusListWindow : Window
    {
        /// <summary>
        /// Created on the first tip and then reused for every later tip.
        /// </summary>
        DispatcherTimer timerToHideFloatTips;

        public CallStatusListWindow()
        {
            InitializeComponent();

            // 能够实时更新状态
            listBoxCallStatus.ItemsSource = MeetingCallBusiness.CallStatusList;
        }

        /// <summary>
        /// Cancelling the close and hiding instead keeps this window and its list binding usable
        /// the next time it is shown.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this.Hide();
            e.Cancel = true;
        }

        private void btnCancelCall_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button itemButton = sender as Button;

                if (itemButton.Tag != null)
                {
                    if (itemButton.Tag is MeetingCallStatusListItemModel)
                    {
                        MeetingCallStatusListItemModel itemModel = itemButton.Tag as MeetingCallStatusListItemModel;

                        // The cancel is addressed by the contact's ImAccid, while the log entry
                        // records only the contact name.
                        MeetingCallBusiness.SendCallCancel(itemModel.ImAccid);
                        List<string> paramList = new List<string>(0);
                        paramList.Add(itemModel.ContactName);
                        OperationLog.LogIMAsync("CANCEL_CALL", paramList);
                    }
                }
            }
        }

        private void btnCallAgain_Click(object sender, RoutedEventArgs e)
        {
            // 重拨

            if (sender is Button)
            {
                Button itemButton = sender as Button;

                if (itemButton.Tag != null)
                {
                    if (itemButton.Tag is MeetingCallStatusListItemModel)
                    {
                        MeetingCallStatusListItemModel itemModel = itemButton.Tag as MeetingCallStatusListItemModel;

                        // The capacity limit blocks only Exclusive and PublicMeeting accounts; for
                        // any other account type the call is still sent when the participant count
                        // has reached capacity.
                        if (SafeNativeMethods.GetParticipantCount() >= App.CurrentMeetingCapacity)
                        {
                            if (App.AccountType == AccountType.Exclusive || App.AccountType == AccountType.PublicMeeting)
                            {
                                ShowFloatTips(this.TryFindResource("Contacts_MeetingRoomIsFull").ToString());
                                return;
                            }
                        }

                        MeetingCallBusiness.SendMeetingCall(itemModel.ImAccid, itemModel.SessionID, itemModel.MeetingID, itemModel.MeetingPassword);

                        // Resetting status and timestamp after sending makes the row show a fresh
                        // Calling state rather than its previous outcome.
                        itemModel.Status = CallStatus.Calling;
                        itemModel.TimeStamp = DateTime.Now;

                        List<string> paramList = new List<string>(0);
                        paramList.Add(itemModel.ContactName);
                        OperationLog.LogIMAsync("CALL_AGAIN", paramList);
                    }
                }
            }
        }

        private void ShowFloatTips(string message)
        {
            FloatTipsTextBlock.Text = message;
            FloatTipsLayer.Visibility = Visibility.Visible;

            if (this.timerToHideFloatTips == null)
            {
                this.timerToHideFloatTips = new DispatcherTimer();
                this.timerToHideFloatTips.Interval = new TimeSpan(0, 0, 3);
                this.timerToHideFloatTips.Tick += new EventHandler(TimerToHideFloatTips_Tick);
            }

            // Stopping before starting restarts the three-second interval, so a second tip shown
            // one second after the first still stays a full three seconds.
            this.timerToHideFloatTips.Stop();
            this.timerToHideFloatTips.Start();
        }

        private void TimerToHideFloatTips_Tick(object sender, EventArgs e)
        {
            // The first tick after Start hides the tip; the timer keeps running, and the next tick
            // finds the layer collapsed and stops it, about six seconds after the last Start.
            if (FloatTipsLayer.Visibility == Visibility.Visible)
            {
                FloatTipsLayer.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.timerToHideFloatTips.Stop();
            }
        }
    }
}

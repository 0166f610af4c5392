/*
 * Incoming meeting-call prompt. When it loads, it shows the caller's name and avatar, starts the
 * ringtone and starts a timer that dismisses the prompt after MeetingCallBusiness.kCallTimeout_s
 * seconds. The close, reject and accept buttons and the timeout each close the window and reset
 * the shared MeetingCallBusiness.IncomingCallWindow and IsHandingMessage state. Reject and close
 * send a reject response, and accept sends an accept response before joining the meeting.
 * Window_Closed stops the timer and ringtone on every exit path.
 */
using SydaTia.Models.Response;
using SydaTia.Controls;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Windows.Threading;
using NLog;

using WF = System.Windows.Forms;
using SW = System.Windows;
using SWM = System.Windows.Media;

namespace SydaTia
{
    /// <summary>
    /// IncomingMeetingCallWindow.xaml 的交互逻辑
    /// </summary>
    public partial class IncomingMeetingCallWindow : Window
    {
        /// <summary>
        /// Must be assigned before the window loads, because LoadSenderInfo reads SenderID and the
        /// button handlers send responses built from it.
        /// </summary>
        public MeetingCallCommand CallCommand;

        private DispatcherTimer timerToClose;

        public IncomingMeetingCallWindow()
        {
            InitializeComponent();
        }

        private void btnCloseMeetingCallWindow_Click(object sender, RoutedEventArgs e)
        {
            MeetingCallBusiness.SendRejectResponse(CallCommand);
            this.Close();
            MeetingCallBusiness.IncomingCallWindow = null;
            MeetingCallBusiness.IsHandingMessage = false;
        }

        private void btnReject_Click(object sender, RoutedEventArgs e)
        {
            MeetingCallBusiness.SendRejectResponse(CallCommand);
            this.Close();
            MeetingCallBusiness.IncomingCallWindow = null;
            MeetingCallBusiness.IsHandingMessage = false;
            OperationLog.LogAsync("CALL_FAIL_REFUSE", "");
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // The accept response goes out before the join attempt, so the caller is answered even
            // if joining fails.
            MeetingCallBusiness.SendAcceptResponse(CallCommand);

            this.Close();
            MeetingCallBusiness.IncomingCallWindow = null;
            MeetingCallBusiness.IsHandingMessage = false;

            try
            {
                App.JoinMeeting(App.NickName, CallCommand.MeetingID, null, null, CallCommand.MeetingPswd, null, false, false);
            }
            catch (SydaTia.Service.RalbeVikSDKException)
            {
                App.ReleaseMeeting();
                throw;
            }


            OperationLog.LogAsync("CALL_SUCCESS_ACCEPT", "");
        }

        /// <summary>
        /// True centres the window; false puts it in the bottom-right corner of the primary
        /// screen's working area, 5 units in from each edge.
        /// </summary>
        public void SetCenterScreen(bool CenterScreen)
        {
            if(CenterScreen){
                this.WindowStartupLocation = SW.WindowStartupLocation.CenterScreen;
            }
            else{
                this.WindowStartupLocation = SW.WindowStartupLocation.Manual;
                SW.Media.Matrix m;
                PresentationSource ps = PresentationSource.FromVisual(this);
                if(ps != null){
                    m = ps.CompositionTarget.TransformToDevice;
                }else{
                    // With no presentation source yet, for example before the window is shown, a
                    // temporary HwndSource supplies the device transform and is disposed right
                    // after.
                    using(var hwndSource = new System.Windows.Interop.HwndSource(new System.Windows.Interop.HwndSourceParameters())){
                        m = hwndSource.CompositionTarget.TransformToDevice;
                    }
                }

                // WinForms reports the working area in device pixels and WPF positions in
                // device-independent units, so M11 converts them; at 150% scaling a right edge of
                // 1920 becomes 1280, and a 300-wide window gets Left = 1280 - 300 - 5 = 975. The
                // same factor is used for both axes.
                double dpiWidthFactor = m.M11;
                var rect = WF.Screen.PrimaryScreen.WorkingArea;
                this.Left = rect.Right / dpiWidthFactor - this.Width - 5;
                this.Top = rect.Bottom / dpiWidthFactor - this.Height - 5;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSenderInfo();
            timerToClose = new DispatcherTimer();
            // DispatcherTimer repeats, so this tick only ends once Window_Closed stops the timer.
            timerToClose.Interval = new TimeSpan(0, 0, MeetingCallBusiness.kCallTimeout_s);
            timerToClose.Tick += TimerToClose_Tick;
            timerToClose.Start();

            MeetingCallRingtone.Play();
        }

        private void TimerToClose_Tick(object sender, EventArgs e)
        {
            this.Close();
            MeetingCallBusiness.IncomingCallWindow = null;
            MeetingCallBusiness.IsHandingMessage = false;
            OperationLog.LogAsync("CALL_FAIL_TIMEOUT", "");
        }

        public string CallSenderName
        {
            set
            {
                // The invite text is set even for an empty name, so the template still shows.
                textBlockInviteTips.Text = value + TryFindResource("MeetingCallWindow_InviteTemplate").ToString();
                if (string.IsNullOrEmpty(value))
                    return;
                // The avatar placeholder is the first character, upper-cased invariantly, for
                // example "alice" gives "A".
                this.textAvatar.Text = value.Substring(0, 1).ToUpperInvariant();
            }
        }

        private void LoadSenderInfo()
        {
            try
            {
                var userName = RalbeVikWebAPI.GetImUserName(CallCommand.SenderID);
                // With no user record, the name and avatar keep their XAML defaults.
                if (userName == null)
                    return;

                this.CallSenderName = userName.NickName;
                //sender AvatarImage
                if (!string.IsNullOrEmpty(userName.ImgFile))
                {
                    NativeMethods.OutputDebugStringW("sender's avatar: " + userName.ImgFile);
                    try
                    {
                        var avatarData = RalbeVikWebClient.DownloadData(userName.ImgFile);
                        if (avatarData == null)
                            return;

                        using (var ms = new MemoryStream(avatarData))
                        {
                            var bi = new BitmapImage();
                            bi.BeginInit();
                            // OnLoad reads the whole image during EndInit, so the MemoryStream can
                            // be disposed when the using block ends.
                            bi.CacheOption = BitmapCacheOption.OnLoad;
                            bi.StreamSource = ms;
                            bi.EndInit();
                            var ib = new ImageBrush();
                            if (bi != null)
                            {
                                ib.ImageSource = bi;
                                ib.Stretch = Stretch.UniformToFill;
                                this.imageAvatar.Background = ib;
                                this.imageAvatar.Visibility = SW.Visibility.Visible;
                                this.textAvataLayer.Visibility = SW.Visibility.Hidden;
                            }
                            // Freezing makes the bitmap immutable, so it can be shared across
                            // threads.
                            bi.Freeze();
                        }
                    }
                    catch (Exception e)
                    {
                        imageAvatar.Visibility = SW.Visibility.Hidden;
                        textAvataLayer.Visibility = SW.Visibility.Visible;
                        LogManager.GetCurrentClassLogger().Error(e, "error ocured when load sender avatar picture.");
                    }
                }else
                {
                    imageAvatar.Visibility = SW.Visibility.Hidden;
                    textAvataLayer.Visibility = SW.Visibility.Visible;
                }

            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The timer is null if the window closes before Loaded ran.
            if (timerToClose != null)
            {
                timerToClose.Stop();
            }
            MeetingCallRingtone.Stop();
        }
    }
}

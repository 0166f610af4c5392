/*
 * Hosts the meeting-recording list in one reusable window. ShowSingleWindow creates it on first
 * use, makes the main window its owner, and keeps it in the static Instance; closing clears
 * Instance, so the next call builds a fresh window. The window acts as the
 * IVideoFileListControlContainer for the embedded recordings control, giving it a wait cursor, a
 * message overlay and a delete-confirmation overlay. A delete runs only when the user confirms:
 * the path parked on the confirm button goes to the record service, the overlay hides, and
 * DelVideoFileFinsihed is raised for subscribers.
 */
using SydaTia.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SydaTia
{
    /// <summary>
    /// MeetingRecordingFilesWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingRecordingFilesWindow : Window, IVideoFileListControlContainer
    {
        /// <summary>
        /// Shared instance used by ShowSingleWindow; both close paths set it back to null.
        /// </summary>
        static MeetingRecordingFilesWindow Instance = null;
        
        public MeetingRecordingFilesWindow()
        {
            InitializeComponent();

            // Gives the recordings control a reference to this window through its Tag.
            MeetingRecordingsCtrl.Tag = this;

            DwmDropShadow.DropShadowToWindow(this);
        }

        private void CloseWindowBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // Close has already run Window_Closed, which clears Instance; this line clears it
            // again.
            Instance = null;
        }

        public static void ShowSingleWindow()
        {
            // An open window is reused, so repeated calls bring the same window forward instead of
            // creating copies.
            if(Instance == null)
            {
                Instance = new MeetingRecordingFilesWindow();
                Instance.Owner = App.Current.MainWindow;
            }

            Instance.Show();
            Instance.Activate();
        }

        public void ShowLoadingBox()
        {
            // An application-wide wait cursor serves as the loading box, and HideLoadingBox
            // removes the override, so calls should come in pairs.
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
        }

        public void HideLoadingBox()
        {
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The recordings list loads once the window is loaded, not in the constructor.
            MeetingRecordingsCtrl.Init();
        }

        public event Action DelVideoFileFinsihed;

        public void ShowMessageBox(string content,string description)
        {
            this.messageBoxContainer.Visibility = Visibility.Collapsed;
            this.msgContent.Text = content;
            this.msgDescription.Text = description;
            this.messageBoxContainer.Visibility = Visibility.Visible;
        }

        public void ShowDelVideoFileConfirm(string fullName)
        {
            // The path stays on the confirm button's Tag until the user confirms, so a second
            // request replaces the first and only the latest file is deleted.
            this.DeleteVideoFileConfirmBtn.Tag = fullName;
            this.DeleteMeetingRecordingFileConfirmContainer.Visibility = System.Windows.Visibility.Visible;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Reads the owner through Instance, so this handler expects Instance to still point at
            // this window when it closes.
            Window win = Instance.Owner;
            if(win != null)
            {
                win.Activate();
            }
            Instance = null;
        }

        private void WindowTileBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is no longer down when it runs, and the empty
                // catch swallows that.
                if (e.ChangedButton == MouseButton.Left)
                    this.DragMove();
            }
            catch
            {

            }
        }

        private void WindowTileTextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                    this.DragMove();
            }
            catch
            {

            }
        }

        private void HideConfirmContainerBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.DeleteMeetingRecordingFileConfirmContainer.Visibility = System.Windows.Visibility.Hidden;
        }

        private void DeleteVideoFileConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the full path set by ShowDelVideoFileConfirm, and the event fires only
            // after DeleteRecord returns.
            string fullName = DeleteVideoFileConfirmBtn.Tag.ToString();
            App.RecordService.DeleteRecord(fullName);
            this.DeleteMeetingRecordingFileConfirmContainer.Visibility = System.Windows.Visibility.Hidden;
            if (DelVideoFileFinsihed != null)
                DelVideoFileFinsihed();
        }

        private void DeleteVideoFileCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DeleteMeetingRecordingFileConfirmContainer.Visibility = System.Windows.Visibility.Hidden;
        }

        private void msgHideButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.messageBoxContainer.Visibility = System.Windows.Visibility.Hidden;
        }

        private void msgHideBtn_Click(object sender, RoutedEventArgs e)
        {
            this.messageBoxContainer.Visibility = System.Windows.Visibility.Hidden;
        }


    }
}

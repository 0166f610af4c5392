/*
 * Prompt shown when meeting time is running out. Both buttons and the close box go through
 * App.StopConcurrentMeetingPrompt, and the extend button then opens the window for increasing
 * duration and capacity.
 */
using System.Windows;
using System.Windows.Controls;

namespace SydaTia
{
    /// <summary>
    /// MeetingTimeIsRunningOutPromptWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingTimeIsRunningOutPromptWindow : Window
    {
        public MeetingTimeIsRunningOutPromptWindow()
        {
            InitializeComponent();
        }

        private void NotExtendBtn_Click(object sender, RoutedEventArgs e)
        {
            App.StopConcurrentMeetingPrompt();
        }

        private void ExtendBtn_Click(object sender, RoutedEventArgs e)
        {
            App.StopConcurrentMeetingPrompt();
            App.OnShowIncreaseDurationAndCapacityWindow();
        }

        public void SetMessage(string msg)
        {
            // Does nothing if the text block has not been created yet.
            if(MessageBlock==null)return;

            MessageBlock.Text = msg;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is always cancelled; App.StopConcurrentMeetingPrompt is left to deal with
            // the window.
            e.Cancel = true;
            App.StopConcurrentMeetingPrompt();
        }

    }
}

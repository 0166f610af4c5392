/*
 * A user control with a text box and a popup list of meeting numbers: clicking the grid toggles
 * the popup, and choosing an entry copies its text into txtMeetingID and closes the popup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SydaTia.ViewModels;
using FenreVio;

namespace SydaTia
{
    /// <summary>
    /// ComboBoxWithIconControl.xaml 的交互逻辑
    /// </summary>
    public partial class ComboBoxWithIconControl : UserControl
    {
        public ComboBoxWithIconControl()
        {
            BizDebugger.Instance.Debug("Start init ComboBoxWithIconControl");
            InitializeComponent();

            ListBoxItem item = null;
            // Adds nine entries, 1000000 through 1000008, since the upper bound is exclusive.
            for (int i = 1000000; i < 1000009; i++)
            {
                item = new ListBoxItem { Content = i.ToString() };
                meetingListBox.Items.Add(item);
            }
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            meetingListPopup.IsOpen = !meetingListPopup.IsOpen;
        }

        private void meetingListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, so there is nothing to copy.
            if (meetingListBox.SelectedItem == null)
                return;
            txtMeetingID.Text = (meetingListBox.SelectedItem as ListBoxItem).Content.ToString();
            meetingListPopup.IsOpen = false;
        }
    }
}

/*
 * Shows conversion progress for a recording file. Closing only hides the window so it can be
 * reused.
 */
using System.Windows;
using System.Windows.Controls;

namespace SydaTia
{
    /// <summary>
    /// RecordingFileConvertProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RecordingFileConvertProgressWindow : Window
    {
        public RecordingFileConvertProgressWindow()
        {
            InitializeComponent();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Hide();
            e.Cancel = true;
        }

        public void SetConvertProgress(int progress)
        {
            // Clamps to 0–100, so 130 shows as 100% and -5 as 0%.
            if(progress<0)progress=0;
            if(progress>100)progress=100;
            
            ConvertProgressBar.Value = progress;
            ConvertProgressText.Text = $"{progress}%";

        }

    }
}

/*
 * Collects a push URL, stream key and watch URL, checks that each is non-empty, then starts the
 * push through SafeNativeMethods.StartPushLiveStream. The key can be switched between a masked
 * PasswordBox and a plain TextBox. Each switch copies the text across, so the visible box always
 * holds the current key. Closing only clears the fields and hides the window, so the same instance
 * can be shown again.
 */
using System.Windows;
using System.Globalization;
using System.Windows.Controls;
using FenreVio;
using NLog;

namespace SydaTia
{
	/// <summary>
	/// PushLiveStreamWindow.xaml 的交互逻辑
	/// </summary>
	public partial class PushLiveStreamWindow : Window
	{
		public PushLiveStreamWindow()
		{
			this.InitializeComponent();
		}

		private void ShowLiveStreamKeyBtn_Click(object sender, RoutedEventArgs e)
		{
			// Copies the masked key into the plain box before swapping visibility, so the typed
			// value carries over.
			this.LiveStreamKeyTextBox.Text = this.LiveStreamKeyPasswordBox.Password;
            this.LiveStreamKeyPasswordBox.Visibility = Visibility.Hidden;
            this.LiveStreamKeyTextBox.Visibility = Visibility.Visible;
            this.ShowLiveStreamKeyBtn.Visibility = Visibility.Hidden;
            this.HideLiveStreamKeyBtn.Visibility = Visibility.Visible;
            this.LiveStreamKeyTextBox.Focus();
        }

        private void HideLiveStreamKeyBtn_Click(object sender, RoutedEventArgs e)
        {
			this.LiveStreamKeyPasswordBox.Password = this.LiveStreamKeyTextBox.Text;
            this.LiveStreamKeyTextBox.Visibility = Visibility.Hidden;
            this.LiveStreamKeyPasswordBox.Visibility = Visibility.Visible;
            this.HideLiveStreamKeyBtn.Visibility = Visibility.Hidden;
            this.ShowLiveStreamKeyBtn.Visibility = Visibility.Visible;
            this.LiveStreamKeyPasswordBox.Focus();
        }

		private void PushLiveStreamBtn_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(this.LiveStreamUrlTextBox.Text)) {
				App.ShowSDKStyleMessageBox(this.TryFindResource("PushLiveStreamWindow_LiveStreamUrlIsEmpty").ToString(), 10);
				return;
			}

			string key = string.Empty;
            // Reads the key from whichever box is showing, because edits happen only in the
            // visible one.
            if (this.LiveStreamKeyPasswordBox.Visibility == Visibility.Visible) {
                key = this.LiveStreamKeyPasswordBox.Password;
			}
            else {
                key = this.LiveStreamKeyTextBox.Text;
			}
            if (string.IsNullOrEmpty(key)) {
                App.ShowSDKStyleMessageBox(this.TryFindResource("PushLiveStreamWindow_LiveStreamKeyIsEmpty").ToString(), 10);
                return;
            }

            if (string.IsNullOrEmpty(this.LiveStreamWatchUrlTextBox.Text)) {
				App.ShowSDKStyleMessageBox(this.TryFindResource("PushLiveStreamWindow_LiveStreamWatchUrlIsEmpty").ToString(), 10);
                return;
            }

			int ret = SafeNativeMethods.StartPushLiveStream(this.LiveStreamUrlTextBox.Text, key, this.LiveStreamWatchUrlTextBox.Text);
			// Any return code other than SUCCESS is logged and added to the message shown; the
			// window stays open so the user can try again.
			if (ret != (int)SafeNativeMethods.StartPushLiveStreamResult.SUCCESS) {
				string retStr = ret.ToString(CultureInfo.InvariantCulture);
				LogManager.GetCurrentClassLogger().Error("failed to push live stream, error = " + retStr);
				App.ShowSDKStyleMessageBox(this.TryFindResource("PushLiveStreamWindow_FailedToPushLiveStream").ToString() + retStr, 10);
				return;
			}

			this.Close();
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The close is cancelled so the window can be reused, and all fields are wiped so the
			// stream key does not remain.
			e.Cancel = true;
			this.LiveStreamUrlTextBox.Text = string.Empty;
			this.LiveStreamKeyPasswordBox.Password = string.Empty;
			this.LiveStreamKeyTextBox.Text = string.Empty;
			this.LiveStreamWatchUrlTextBox.Text = string.Empty;
			this.Hide();
		}
	}
}

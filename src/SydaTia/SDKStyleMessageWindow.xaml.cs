using System;
using System.Windows;
using System.Windows.Threading;

namespace SydaTia
{
    /// <summary>
    /// Stand-alone message shown above the meeting window (no owner); optionally closes itself after SecondsToClose
    /// </summary>
    public partial class SDKStyleMessageWindow : Window
    {
        private DispatcherTimer closeTimer;

        #region Constructors

        public SDKStyleMessageWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public string Message
        {
            get { return messageText.Text; }
            set { messageText.Text = value; }
        }

        /// <summary>
        /// Seconds after which the window closes by itself; 0 keeps it open until the user closes it
        /// </summary>
        public int SecondsToClose { get; set; }

        #endregion

        #region Event handlers

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (SecondsToClose > 0)
            {
                closeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(SecondsToClose) };
                closeTimer.Tick += (s, args) => this.Close();
                closeTimer.Start();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            closeTimer?.Stop();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}

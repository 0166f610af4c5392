using System;
using System.Globalization;
using System.Windows;

namespace SydaTia
{
    /// <summary>
    /// Shown after a meeting was scheduled: its topic, ID, time and capacity; "Invite" asks the owner to open the invitation box
    /// </summary>
    public partial class ScheduleSuccessPromptWindow : Window
    {
        /// <summary>
        /// The user's choice: SELECTRUSER when "Invite" was pressed, else NONE
        /// </summary>
        public ScheduleMessageBox operation = ScheduleMessageBox.NONE;

        #region Constructors

        public ScheduleSuccessPromptWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public string MeetingTopic { get; set; }

        public string MeetingID { get; set; }

        public DateTime MeetingTime { get; set; }

        public int MeetingCapacity { get; set; }

        #endregion

        #region Event handlers

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            topicText.Text = MeetingTopic;
            meetingIdText.Text = MeetingID;
            timeText.Text = MeetingTime.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            capacityText.Text = MeetingCapacity.ToString(CultureInfo.InvariantCulture);
        }

        private void InviteBtn_Click(object sender, RoutedEventArgs e)
        {
            operation = ScheduleMessageBox.SELECTRUSER;
            this.Close();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}

/*
 * A date group in the video list with a GroupDate dependency property. VideoFileListControl sets
 * GroupDate and fills the group's VideoInfoItemContainer with item controls. The GroupDate setter
 * stores the date, then calls OnPropertyChanged with the value it had before.
 */
namespace SydaTia.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for VideoInfoControl.xaml
    /// </summary>
    public partial class VideoInfoControl : UserControl
    {
        #region [Fields]

        /// <summary>
        /// Defaults to DateTime.MinValue until the list sets the record's date, which has its time
        /// of day stripped.
        /// </summary>
        public static readonly DependencyProperty GroupDateProperty = DependencyProperty.Register("GroupDate", typeof(DateTime), typeof(VideoInfoControl), new PropertyMetadata(DateTime.MinValue));

        #endregion

        #region Constructors

        public VideoInfoControl()
        {
            BizDebugger.Instance.Debug("Start init VideoInfoControl");
            this.InitializeComponent();
        }

        #endregion

        #region [Methods]

        public DateTime GroupDate
        {
            get
            {
                return (DateTime)this.GetValue(GroupDateProperty);
            }
            set
            {
                // Read before SetValue so the old date can be passed to OnPropertyChanged together
                // with the new one.
                var oldValue = GroupDate;
                SetValue(GroupDateProperty, value);
                this.OnPropertyChanged(new DependencyPropertyChangedEventArgs(GroupDateProperty, oldValue, value));
            }
        }

        #endregion

    }
}

/*
 * Lists recorded videos, newest first, grouped by calendar date. Init clears the panel, reads all
 * records from App.RecordService, and starts a new VideoInfoControl header whenever the date
 * changes. Each record gets a VideoInfoItemControl that receives the container. The container is
 * taken from Tag and must implement IVideoFileListControlContainer before Init runs. Its
 * DelVideoFileFinsihed event triggers a full rebuild between ShowLoadingBox and HideLoadingBox.
 */
namespace SydaTia.Controls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for VideoFileListControl.xaml
    /// </summary>
    public partial class VideoFileListControl : UserControl, IControlBase
    {
        #region Constructors

        public VideoFileListControl()
        {
            BizDebugger.Instance.Debug("Start init VideoFileListControl");
            this.InitializeComponent();
        }
        /// <summary>
        /// Null when Tag is unset or of another type, in which case Init fails at its first use of
        /// the container.
        /// </summary>
        IVideoFileListControlContainer ContainerWindow
        {
            get
            {
                return this.Tag as IVideoFileListControlContainer;
            }
        }
        #endregion
        #region [Methods]

        public void Init()
        {
            this.videoInfoContainer.Children.Clear();
            // Removing before adding keeps a single subscription even though Init runs again on
            // every rebuild, including from its own delete handler.
            ContainerWindow.DelVideoFileFinsihed -= ContainerWindow_DelVideoFileFinsihed;
            ContainerWindow.DelVideoFileFinsihed += ContainerWindow_DelVideoFileFinsihed;
            var allRecords = App.RecordService.GetAllRecords();
            if (allRecords.Any())
            {
                DateTime? lastDate = null;
                VideoInfoControl lastGroupControl = null;

                // Descending order keeps records of the same day adjacent, so one pass with
                // lastDate is enough: records at 10:00 and 08:00 on one day share a group, and an
                // earlier day opens a new one.
                foreach (var item in allRecords.OrderByDescending(g => g.RecordDateTime))
                {
                    if (lastDate == null || (lastDate != null && lastDate.Value.Date != item.RecordDateTime.Date))
                    {
                        lastDate = item.RecordDateTime.Date;
                        lastGroupControl = new VideoInfoControl();
                        lastGroupControl.GroupDate = item.RecordDateTime.Date;
                        this.videoInfoContainer.Children.Add(lastGroupControl);
                    }
                
                    var infoControl = new VideoInfoItemControl();
                    infoControl.FileName = item.RecordName;
                    infoControl.FullName = item.RecordPath;
                    infoControl.TimeDescription = item.RecordTime;
                    infoControl.ContainerWindow = ContainerWindow;
                    lastGroupControl.VideoInfoItemContainer.Children.Add(infoControl);
                    // Hidden as soon as one record is added; it is shown again only when the
                    // record list is empty.
                    this.NoFilesContainer.Visibility = Visibility.Collapsed;
                }   
            }
            else
            {
                this.NoFilesContainer.Visibility = Visibility.Visible;
            }
        }

        void ContainerWindow_DelVideoFileFinsihed()
        {
            // Rebuilds the whole list from the record service instead of removing the single
            // deleted entry.
            ContainerWindow.ShowLoadingBox();
            this.Init();
            ContainerWindow.HideLoadingBox();
        }
        #endregion
    }
}

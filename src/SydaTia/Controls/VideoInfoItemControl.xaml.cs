/*
 * Shows one entry in a video file list: its file name, time text and an avatar whose background
 * follows the hover state. Moving the mouse in or out sets IsActive. A MultiBinding passes
 * AvatarName and IsActive through MenuItemAvatarConverter to decide the avatar's background. A
 * right-click opens a popup menu whose items are told apart by their Tag strings. Menu items can
 * open the folder, play only the sound or request deletion. A double-click plays the video. Both
 * paths call into ContainerWindow, so it must be assigned before the user interacts with the
 * entry.
 */
using SydaTia.Converters;
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NLog;

namespace SydaTia.Controls
{
    /// <summary>
    /// VideoInfoItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class VideoInfoItemControl : UserControl
    {
        /// <summary>
        /// The string properties default to an empty string rather than null, so bindings and
        /// callers never receive null unless it is set explicitly.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(VideoInfoItemControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty FullNameProperty = DependencyProperty.Register("FullName", typeof(string), typeof(VideoInfoItemControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty TimeDescriptionProperty = DependencyProperty.Register("TimeDescription", typeof(string), typeof(VideoInfoItemControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty AvatarNameProperty = DependencyProperty.Register("AvatarName", typeof(string), typeof(VideoInfoItemControl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Hover flag written by the mouse enter and leave handlers below, and read by the avatar
        /// background binding.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(VideoInfoItemControl), new PropertyMetadata(false));
        public VideoInfoItemControl()
        {
            BizDebugger.Instance.Debug("Start init VideoInfoItemControl");
            InitializeComponent();
            // This is set in the constructor, after InitializeComponent. A value assigned in a
            // parent's markup is applied after construction, so it overrides this one.
            this.AvatarName = "VideoFileIcon";
            // A MultiBinding makes the background update when either value changes. The converter
            // receives the values in the order they are added: AvatarName first, then IsActive.
            var avatarBinding = new MultiBinding();
            // Source = this makes the binding read the control's own properties whatever its
            // DataContext is.
            Binding avatarNameBinding = new Binding("AvatarName") { Source = this };
            Binding isActiveBinding = new Binding("IsActive") { Source = this };
            avatarBinding.Bindings.Add(avatarNameBinding);
            avatarBinding.Bindings.Add(isActiveBinding);

            avatarBinding.Converter = new MenuItemAvatarConverter();
            avatar.SetBinding(Border.BackgroundProperty, avatarBinding);
        }
        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }
        public string FullName
        {
            get { return (string)GetValue(FullNameProperty); }
            set { SetValue(FullNameProperty, value); }
        }
        public string TimeDescription
        {
            get { return (string)GetValue(TimeDescriptionProperty); }
            set { SetValue(TimeDescriptionProperty, value); }
        }
        public string AvatarName
        {
            get { return (string)GetValue(AvatarNameProperty); }
            set { SetValue(AvatarNameProperty, value); }
        }
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            this.IsActive = true;
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            this.IsActive = false;
        }

        private void Border_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.contextMenuPopup.IsOpen = true;
        }

        /// <summary>
        /// The handlers below dereference this without a null check.
        /// </summary>
        public IVideoFileListControlContainer ContainerWindow { get; set; }

        /// <summary>
        /// The loading box stays up from before the switch until after it. A Tag that matches none
        /// of the cases only shows and then hides the loading box.
        /// </summary>
        private void ContextMenuItemControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.ContainerWindow.ShowLoadingBox();
            switch ((sender as Control).Tag.ToString())
            {
                case "openDir":
                    try
                    {
                        App.RecordService.OpenFolder(this.FullName);
                    }
                    catch
                    {
                        this.ContainerWindow.ShowMessageBox(FindResource("FailedOpenFolder").ToString(), "");
                    }
                    break;
                case "soundOnly":
                    try
                    {
                        var playRst = App.RecordService.PlayVoice(this.FullName);
                        // A false result is reported as a missing file. The popup is closed first,
                        // so it does not remain over the message.
                        if (!playRst)
                        {
                            this.contextMenuPopup.IsOpen = false;
                            this.ContainerWindow.ShowMessageBox(FindResource("videoList_fileNotFound").ToString(), "");
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetCurrentClassLogger().Error(ex);
                        this.ContainerWindow.ShowMessageBox(TryFindResource("videoList_FailedToPlayAudio").ToString(), "");
                    }
                    break;
                case "del":
                    this.contextMenuPopup.IsOpen = false;
                    // Deletion here only asks the container to confirm it for this path; the
                    // control itself removes nothing.
                    this.ContainerWindow.ShowDelVideoFileConfirm(this.FullName);
                    break;
            }
            this.ContainerWindow.HideLoadingBox();
        }

        /// <summary>
        /// Works like the sound-only menu item, but with no loading box and no popup handling.
        /// </summary>
        private void userControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var playRst = App.RecordService.PlayVideo(this.FullName);
                if (!playRst)
                {
                    this.ContainerWindow.ShowMessageBox(FindResource("videoList_fileNotFound").ToString(), "");
                }
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
                this.ContainerWindow.ShowMessageBox(TryFindResource("videoList_FailedToPlayVideo").ToString(), "");
            }
        }
    }
}

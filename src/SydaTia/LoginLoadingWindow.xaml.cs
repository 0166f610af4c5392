/*
 * Login-stage loading overlay with the same dispatcher-marshalled show, hide, resize and topmost
 * methods as LoadingWindow, a fixed 650 by 405 size on show, and an extra SetLocation that moves
 * the window without changing its visibility or size.
 */
using System;
using System.Windows;
using System.Windows.Input;


namespace SydaTia
{
    /// <summary>
    /// LoginLoadingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginLoadingWindow
    {
        public LoginLoadingWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The click handler already runs on the UI thread, so it sets Visibility directly without
        /// going through the dispatcher.
        /// </summary>
        private void loadingHideButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        public void ShowLoading(double top, double left)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                Topmost = true;//确保该窗口处于最上层
                Top = top;
                Left = left;
                // Every ShowLoading call restores 650 by 405, which undoes any size set earlier
                // through SetSize.
                Width = 650;
                Height = 405;
                Visibility = Visibility.Visible;

                // Topmost is set only for the moment the window appears, so other windows can
                // cover it afterwards.
                Topmost = false;
            }));
        }

        public void HideLoading()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                Visibility = Visibility.Collapsed;
            }));
        }

        public void SetSize(double width, double height)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                Width = width;
                Height = height;
            }));
        }

        public void SetTopMost(bool isTopMost)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                Topmost = isTopMost;
            }));
        }

       public void SetLocation(double top,double left)
        {
            // Invoke blocks the caller until the move has run on the window's thread.
            Dispatcher.Invoke(new Action(()=>
            {
                Top = top;
                Left = left;
            }));
        }
    }
}

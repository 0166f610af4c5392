/*
 * Code-behind for the meeting entering status window; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

using SydaTia.ViewModels;

namespace SydaTia
{
    /// <summary>
    /// MeetingEnteringStatusWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingEnteringStatusWindow : Window
    {
        public MeetingEnteringStatusWindow()
        {
            InitializeComponent();
        }
    }
}

/*
 * Loads its XAML layout after logging a debug line; the room list gives each instance a
 * MeetingRoom as DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// MeetingItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingItemControl : UserControl
    {
        public MeetingItemControl()
        {
            BizDebugger.Instance.Debug("Start init MeetingItemControl");
            InitializeComponent();
        }
    }
}

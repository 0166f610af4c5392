/*
 * Shows a WPF message box, using the visible main window as owner and its title as caption, and
 * reduces the answer to accepted or not.
 */
using System.Windows;

namespace SydaTia
{
    /// <summary>
    /// 应用的消息框
    /// </summary>
    public static class AppMessageBox
    {
        /// <summary>
        /// 显示消息框（有主窗口时以其为所有者），用户点击“确定”或“是”时返回 true
        /// </summary>
        public static bool Show(string text, MessageBoxButton button)
        {
            MessageBoxResult result;
            Window owner = Application.Current?.MainWindow;
            // The main window is used as owner only when it is visible; otherwise the box has no
            // owner and an empty caption.
            if (owner != null && owner.IsVisible)
            {
                result = MessageBox.Show(owner, text, owner.Title, button);
            }
            else
            {
                result = MessageBox.Show(text, string.Empty, button);
            }

            // Cancel, No and None all map to false.
            return result == MessageBoxResult.OK || result == MessageBoxResult.Yes;
        }
    }
}

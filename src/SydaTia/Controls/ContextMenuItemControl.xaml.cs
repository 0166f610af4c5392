/*
 * A context-menu entry that exposes its label through the BtnText dependency property and gives
 * hover feedback: entering the border paints a light blue background with blue text, and leaving
 * restores a white background with grey text.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace SydaTia.Controls
{
    public partial class ContextMenuItemControl
    {
        public static readonly DependencyProperty BtnTextProperty =DependencyProperty.Register("BtnText", typeof(string), typeof(ContextMenuItemControl), new PropertyMetadata(""));

        public ContextMenuItemControl()
        {
            BizDebugger.Instance.Debug("Start init ContextMenuItemControl");
            InitializeComponent();
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // A new brush is built on every hover; the leave handler must reset the same two
            // elements so the item never stays highlighted.
            border.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 221, 238, 255));
            text.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 61, 134, 235));
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            border.Background = new SolidColorBrush(Colors.White);
            text.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 86, 86, 86));
        }

        public string BtnText
        {
            get { return (string)GetValue(BtnTextProperty); }
            set { SetValue(BtnTextProperty, value); }
        }
    }
}

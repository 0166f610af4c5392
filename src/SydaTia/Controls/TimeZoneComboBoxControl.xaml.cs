/*
 * Hosts the time zone combo box markup, writing a debug trace before its XAML components are
 * loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// Interaction logic for TimeZoneComboBoxControl.xaml
    /// </summary>
    public partial class TimeZoneComboBoxControl : UserControl
    {
        public TimeZoneComboBoxControl()
        {
            BizDebugger.Instance.Debug("Start init TimeZoneComboBoxControl");
            InitializeComponent();
        }
    }
}

using SydaTia.Properties;
using SydaTia.Service;
using System.Windows;

namespace SydaTia
{
    /// <summary>
    /// Proxy settings (none, the system's, or a custom HTTP proxy with optional credentials), saved in Settings.
    /// The web calls, the login included, use them from OK on (App.LoadProxySettings); the video SDK reads them when it
    /// starts (Meeting.Init), so for meetings they take effect at the next start.
    /// </summary>
    public partial class ProxySettingsWindow : Window
    {
        #region Constructors

        public ProxySettingsWindow()
        {
            InitializeComponent();

            int proxySettingType = Settings.Default.ProxySettingType;
            noProxyRadioBtn.IsChecked = proxySettingType == ProxyModel.enumProxySettingType.dontUseProxy;
            ieProxyRadioBtn.IsChecked = proxySettingType == ProxyModel.enumProxySettingType.useIESetting;
            customProxyRadioBtn.IsChecked = proxySettingType == ProxyModel.enumProxySettingType.userSetting;
            proxyAddressTextBox.Text = Settings.Default.ProxyUrl;
            proxyPortTextBox.Text = Settings.Default.ProxyPort;
            proxyUserNameTextBox.Text = Settings.Default.ProxyUserName;
            proxyPasswordBox.Password = Settings.Default.ProxyPassword ?? string.Empty;
        }

        #endregion

        #region Event handlers

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            int port;
            bool custom = customProxyRadioBtn.IsChecked == true;
            if (custom && (proxyAddressTextBox.Text.Trim().Length == 0 || !int.TryParse(proxyPortTextBox.Text.Trim(), out port)))
            {
                errorText.Text = FindResource("ProxySettingsWindow_InvalidProxyPrompt").ToString();
                return;
            }

            Settings.Default.ProxySettingType = custom ? ProxyModel.enumProxySettingType.userSetting
                : ieProxyRadioBtn.IsChecked == true ? ProxyModel.enumProxySettingType.useIESetting
                : ProxyModel.enumProxySettingType.dontUseProxy;
            Settings.Default.ProxyUrl = proxyAddressTextBox.Text.Trim();
            Settings.Default.ProxyPort = proxyPortTextBox.Text.Trim();
            Settings.Default.ProxyUserName = proxyUserNameTextBox.Text.Trim();
            Settings.Default.ProxyPassword = proxyPasswordBox.Password;
            Settings.Default.Save();
            App.LoadProxySettings();

            DialogResult = true;
        }

        #endregion
    }
}

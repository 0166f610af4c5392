/*
 * Offers a newer version to the user. The constructor keeps the version data and shows the message
 * built from the check result. The upgrade button downloads the installer into the app folder on a
 * background task and checks its md5; on success it hands over to AppService to run the installer.
 * "Later" records the user's choice and today's date in Settings.
 */
using SydaTia.Models.Response;
using SydaTia.Properties;
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;

namespace SydaTia
{
    /// <summary>
    /// Offers the newer version found by the update check: downloads the installer and runs it, or closes ("later")
    /// </summary>
    public partial class UpgradePopupWindow : Window
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly VersionDataModel newVersion;

        #region Constructors

        public UpgradePopupWindow(CheckingVerstionResult updatingInfo)
        {
            InitializeComponent();

            newVersion = updatingInfo.Data;
            messageText.Text = RalbeVikUtil.GetUpdatingMessage(updatingInfo);
        }

        #endregion

        #region Event handlers

        private void UpgradeBtn_Click(object sender, RoutedEventArgs e)
        {
            upgradeBtn.IsEnabled = false;
            laterBtn.IsEnabled = false;
            downloadProgress.Visibility = Visibility.Visible;

            string installerPath = Path.Combine(BrisaLinInitTask.AppPath, "Installer.exe");
            var client = new RalbeVikWebClient();
            // Updates go through the Dispatcher so the progress bar is set on the UI thread; 512
            // of 2048 bytes gives 25, and an unknown total of 0 shows 0.
            client.DownloadProgressChanged += (downloaded, total) =>
                Dispatcher.BeginInvoke(new Action(() => downloadProgress.Value = total > 0 ? downloaded * 100.0 / total : 0));

            // The task result is true only when DownloadFile returns 0 and the hash check passes;
            // if the download does not return 0, the hash check is skipped by short-circuit.
            Task.Factory.StartNew(() => client.DownloadFile(newVersion.UpdateUrl, installerPath) == 0 && IsExpectedFile(installerPath))
                .ContinueWith(task =>
                {
                    // IsFaulted is checked before Result, because reading Result on a faulted task
                    // would rethrow. The continuation runs on the UI context captured in this
                    // click handler, so it can touch controls.
                    if (!task.IsFaulted && task.Result)
                    {
                        App.AppService.RunNewestInstallPackage();
                        return;
                    }

                    // Reached on an exception or a false result; the buttons are re-enabled so the
                    // user can retry or leave.
                    logger.Error(task.Exception, "failed to download the installer");
                    messageText.Text = FindResource("common_failed").ToString();
                    downloadProgress.Visibility = Visibility.Collapsed;
                    upgradeBtn.IsEnabled = true;
                    laterBtn.IsEnabled = true;
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// The download matches the md5 the server gave (when it gave one)
        /// </summary>
        private bool IsExpectedFile(string path)
        {
            if (string.IsNullOrEmpty(newVersion.FileMd5))
            {
                return true;
            }

            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                // BitConverter gives dashed upper-case hex such as 0A-1B. Removing the dashes and
                // comparing case-insensitively lets a lower-case md5 from the server match.
                string hash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
                return string.Equals(hash, newVersion.FileMd5, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// "Later": the automatic check at login (App.NeedCheckUpdate) does not offer an update again for two weeks
        /// </summary>
        private void LaterBtn_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.NoPromptInTwoWeeks = noPromptCheckBox.IsChecked == true;
            Settings.Default.LastCheckUpdateTime = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.CurrentCulture);
            Settings.Default.Save();
            this.Close();
        }

        #endregion
    }
}

// Stand-in for the product's log collector: LogCollector.exe <culture>, started by SydaTia's tray item "Collect logs".
// Packs the app's log folder (%APPDATA%\DigitalMeetingLogs) into one zip on the desktop and tells the user where,
// in Chinese for "zh-cn" and in English otherwise (message box, and the console for runs without a display).
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace LogCollector
{
    internal static class Program
    {
        /// <summary>The log folder name SydaTia's App hands to NLog and the native libraries.</summary>
        private const string kLogFolderName = "DigitalMeetingLogs";

        [STAThread]
        private static int Main(string[] args)
        {
            bool zh = args.Length > 0 && args[0].Trim().Equals("zh-cn", StringComparison.OrdinalIgnoreCase);
            string logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), kLogFolderName);

            if (!Directory.Exists(logFolder) || Directory.GetFiles(logFolder, "*", SearchOption.AllDirectories).Length == 0)
            {
                Tell(zh, zh ? "没有找到日志：" + logFolder : "No logs found in " + logFolder);
                return 1;
            }

            string zipPath = Path.Combine(OutputFolder(), kLogFolderName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".zip");
            try
            {
                Pack(logFolder, zipPath);
            }
            catch (Exception ex)
            {
                Tell(zh, (zh ? "收集日志失败：" : "Failed to collect the logs: ") + ex.Message);
                return 2;
            }

            Tell(zh, zh ? "日志已保存到：" + zipPath : "The logs were saved to " + zipPath);
            return 0;
        }

        /// <summary>Zips every file of the folder under "DigitalMeetingLogs/" (replacing a zip of the same second); files a running
        /// app holds open are read shared.</summary>
        private static void Pack(string folder, string zipPath)
        {
            File.Delete(zipPath);
            using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    string name = kLogFolderName + "/" + file.Substring(folder.Length).TrimStart('\\', '/').Replace('\\', '/');
                    using (FileStream source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (Stream target = zip.CreateEntry(name).Open())
                    {
                        source.CopyTo(target);
                    }
                }
            }
        }

        /// <summary>The desktop, or the user's home folder where there is none (e.g. Mono on a bare Linux).</summary>
        private static string OutputFolder()
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            return !string.IsNullOrEmpty(desktop) && Directory.Exists(desktop)
                ? desktop
                : Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }

        /// <summary>Prints the text, and shows it in a message box where a display exists.</summary>
        private static void Tell(bool zh, string text)
        {
            Console.WriteLine(text);
            if (Environment.OSVersion.Platform == PlatformID.Unix && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                return;
            }

            try
            {
                MessageBox.Show(text, zh ? "收集日志" : "Collect logs");
            }
            catch (Exception)
            {
                // no usable display: the console line above is the message
            }
        }
    }
}

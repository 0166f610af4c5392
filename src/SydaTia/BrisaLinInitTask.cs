using System;
using System.Windows;
using SydaTia.Controls;
using SydaTia.Models.Response;
using System.IO;
using SydaTia.Service;

namespace SydaTia
{
    public static class BrisaLinInitTask
    {
        public static void Start()
        {
            AccountManager manager = new AccountManager();
            manager.Init();
        }

        /// <summary>
        /// Shutdown order: IM logout (only when the IM login succeeded), IM cleanup, meeting SDK
        /// release, tray icon removal, then process exit.
        /// </summary>
        public static void ExitApplication()
        {
            NativeMethods.OutputDebugStringW("ExitApplication 0.1");
            if (App.IMLoginSuccess == true)
            {
				NIM.ClientAPI.Logout(NIM.NIMLogoutType.kNIMLogoutAppExit, 10);
            }
            NativeMethods.OutputDebugStringW("ExitApplication 0.2");
            NIM.ClientAPI.Cleanup();
            NativeMethods.OutputDebugStringW("ExitApplication 0.3");

			// Uninitialize all the meeting sdk instances
			SydaTia.Service.Meeting.SharedInstance.ReleaseSDK();

            NativeMethods.OutputDebugStringW("ExitApplication 0.4");
            RemoveTrayIcon();
            // Environment.Exit ends the process, so no code after this call runs.
            Environment.Exit(0);
        }

        /// <summary>
        /// Hiding before disposing and then nulling the field makes a second call do nothing.
        /// </summary>
        private static void RemoveTrayIcon()
        {
            if (App.trayIcon != null)
            {
                App.trayIcon.Visible = false;
                App.trayIcon.Dispose();
                App.trayIcon = null;
            }
        }

        /// <summary>
        /// Creates the folder under the roaming application data on every read where it is missing,
        /// so callers can write into the returned path without checking it.
        /// </summary>
        public static string AppPath
        {
            get
            {
                string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DigitalMeeting");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }
    }
}

using System;
using System.Windows;
using SydaTia.Contals;
using SydaTia.Controls;
using SydaTia.DataSets;
using SydaTia.Models.Response;
using SydaTia.Pages;
using SydaTia.Pages.Frame.ChangedPasswordPage;
using SydaTia.Pages.Frame.Meeting;
using SydaTia.Pages.Frame.Meeting.Detail;
using SydaTia.Pages.Frame.ResetBoundMobilePage;
using SydaTia.Utils;
using System.IO;
using SydaTia.Service.Implements;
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
            Environment.Exit(0);
        }

        private static void RemoveTrayIcon()
        {
            if (App.trayIcon != null)
            {
                App.trayIcon.Visible = false;
                App.trayIcon.Dispose();
                App.trayIcon = null;
            }
        }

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

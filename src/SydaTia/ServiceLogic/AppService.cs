/*
 * Reports the local version from appSettings, asks the API whether a newer version exists, and
 * launches a local installer before ending the process.
 */
using SydaTia.Models;
using SydaTia.Models.Request;
using SydaTia.Models.Response;
using SydaTia.Service;

namespace SydaTia.ServiceLogic
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    public class AppService : BaseService
    {
        public AppService()
        {
            Service.Bootstrap.Initialize();
        }
        /// <summary>
        /// 应用程度
        /// </summary>
        public string GetAppCurrentVersion()
        {
            // Null when the Version key is missing from appSettings.
            return Config.Version;
        }

        ///// <summary>
        ///// 应用程度
        ///// </summary>
        public CheckingVerstionResult GetNewestVersionInformation()
        {
            using (var base_service = new BaseService<CheckingVerstionResult>("clientapi/checkVersion"))
            {
                // The current version goes with the request; the result is returned only when
                // HandleResult accepts it, otherwise null.
                var checkingResult = base_service.GetData(new CheckUpdateModel(Service.Config.Version));

                if (checkingResult.HandleResult())
                {
                    return checkingResult;
                }

                return null;
            }
        }

        public void RunNewestInstallPackage()
        {
            // Does nothing when Installer.exe is absent from BrisaLinInitTask.AppPath.
            string installerPath = Path.Combine(BrisaLinInitTask.AppPath, "Installer.exe");
            if (File.Exists(installerPath))
            {
                Process installerProcess = new System.Diagnostics.Process()
                {
                    StartInfo =
                    {
                        UseShellExecute = true,
                        FileName = installerPath,
                        CreateNoWindow = false
                    }
                };

                installerProcess.Start();
                // Waits two seconds after starting the installer, then ends this process with exit
                // code 1.
                Thread.Sleep(2000);
                Environment.Exit(1);
            }
        }
    }
}

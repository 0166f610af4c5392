/*
 * Reads the default mail client's name from the default value of Software\Clients\Mail, first
 * under the current user and then under the local machine. It answers whether that name contains
 * "Microsoft Outlook". Registry errors are logged and treated as if no client were set.
 */
using System;
using Microsoft.Win32;

namespace SydaTia
{
    /// <summary>
    /// 查询系统默认程序
    /// </summary>
    public static class DefaultAppUtility
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private const string MailClientsKey = @"Software\Clients\Mail";

        /// <summary>
        /// 默认邮件客户端是否为 Outlook（先读当前用户的设置，没有再读本机的设置）
        /// </summary>
        public static bool IsOutlookTheDefaultEmailClient()
        {
            string client = GetDefaultMailClient(Registry.CurrentUser);
            if (string.IsNullOrEmpty(client))
            {
                client = GetDefaultMailClient(Registry.LocalMachine);
            }

            logger.Info("default mail client: " + client);

            // A case-insensitive substring test. A null name after both lookups gives false.
            return client != null && client.IndexOf("Microsoft Outlook", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static string GetDefaultMailClient(RegistryKey root)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(MailClientsKey))
                {
                    // GetValue(string.Empty) reads the key's default value. A missing key yields
                    // null through ?., and a non-string value becomes null through as.
                    return key?.GetValue(string.Empty) as string;
                }
            }
            catch (Exception ex)
            {
                // Errors such as denied access do not propagate; the caller then tries the other
                // hive or gets false.
                logger.Error(ex, "failed to read the default mail client.");
                return null;
            }
        }
    }
}

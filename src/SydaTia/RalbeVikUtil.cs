/*
 * Holds static helpers: putting a start time into meeting text, choosing the localized update
 * message, and carrying a user.config file over from an earlier install. The carry-over reads two
 * values from the app's key under the current user, finds the settings folder of the previous
 * executable and of the current one, and copies the previous version's user.config into the
 * current folder under that same version name. Each folder name ends in a SHA-1 hash of the
 * executable's uppercased file URL, encoded by ToBase32StringSuitableForDirName, so different
 * install paths get different folders.
 */
using SydaTia.Models.Response;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

namespace SydaTia
{
    public static class RalbeVikUtil
    {
        public static string GetRealHeadUrl(string sourceUrl)
        {
            return sourceUrl;
        }

        /// <summary>
        /// 先用会场的时区时间替换。如果会议中没有的话，在用本地时间替换
        /// </summary>
        public static string FormatMeetingContentByLocalTime(string sourceContent, DateTime? theTime, bool getLocalTime = true)
        {
            DateTime startTime = DateTime.MinValue;
            if (getLocalTime)
            {
                // A missing time uses DateTime.Now either way; a given time goes through
                // ToLocalTime only when getLocalTime is true.
                startTime = theTime == null ? DateTime.Now : theTime.Value.ToLocalTime();
            }
            else
            {
                startTime = theTime == null ? DateTime.Now : theTime.Value;
            }

            string timeZoneName = TimeZoneInfo.Local.DisplayName;
            // Keeps the display name up to the first ')', e.g. "(UTC+08:00) Beijing, Chongqing"
            // becomes "(UTC+08:00)"; a name with no ')' at a position above zero is kept whole.
            var index = timeZoneName.IndexOf(')');
            if (index > 0)
            {
                timeZoneName = timeZoneName.Substring(0, index + 1);
            }

            // ToString() uses the current culture, so the date format follows the user's locale.
            string theTimeStr = startTime.ToString() + " " + timeZoneName;
            // Every "${startTime}" is replaced; text without it comes back unchanged.
            return sourceContent.Replace("${startTime}", theTimeStr);
        }

        public static string GetUpdatingMessage(CheckingVerstionResult updatingInfo)
        {
            string upDateContent = "";
            // The setting is trimmed and lowercased first, so " zh-CN" picks the Chinese text; any
            // other value gets the English one.
            if (Properties.Settings.Default.Culture.Trim().ToLower() == "zh-cn")
            {
                upDateContent = updatingInfo.Data.UpdateMessage;
            }
            else
            {
                upDateContent = updatingInfo.Data.UpdateMessageEN;
            }

            return upDateContent;
        }


        internal static void TryCopyPreviousVersionConfigFile()
        {
            try
            {
                // Opened writable because both values are deleted afterwards.
                using (var regKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\SydaTia", true))
                {
                    if (regKey == null)
                    {
                        NLog.LogManager.GetCurrentClassLogger().Error("failed to open app registry key.");
                        return;
                    }

                    var previousInstallPath = (string)regKey.GetValue("PreviousInstallPath");
                    if (string.IsNullOrEmpty(previousInstallPath))
                    {
                        return;
                    }

                    var previousVersion = (string)regKey.GetValue("PreviousInstallVersion");
                    if (string.IsNullOrEmpty(previousVersion))
                    {
                        return;
                    }

                    // The path is the old executable's settings folder, then the previous version,
                    // then user.config.
                    var previousVersionConfigFile = Path.Combine(GetExeLocalAppDataUserConfigPath(Path.Combine(previousInstallPath, "SydaTia.exe")), previousVersion, "user.config");

                    if (File.Exists(previousVersionConfigFile))
                    {
                        var currentVersionLocalAppDataPath = GetExeLocalAppDataUserConfigPath(Process.GetCurrentProcess().MainModule.FileName);
                        if (!Directory.Exists(currentVersionLocalAppDataPath))
                        {
                            Directory.CreateDirectory(currentVersionLocalAppDataPath);
                        }

                        // The copy goes under the previous version's name inside the current
                        // executable's folder, not under the current version.
                        var currentVersionPath = Path.Combine(currentVersionLocalAppDataPath, previousVersion);
                        if (!Directory.Exists(currentVersionPath))
                        {
                            Directory.CreateDirectory(currentVersionPath);
                        }

                        var currentVersionFile = Path.Combine(currentVersionPath, "user.config");
                        // An existing file is never overwritten, so settings already saved here
                        // are kept.
                        if (!File.Exists(currentVersionFile))
                        {
                            File.Copy(previousVersionConfigFile, currentVersionFile);
                        }
                    }

                    // Both values are deleted whether or not a file was copied, so the carry-over
                    // happens once; a missing value returns earlier and leaves the key as it was.
                    regKey.DeleteValue("PreviousInstallPath");
                    regKey.DeleteValue("PreviousInstallVersion");

                    regKey.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a registry or file error, is logged and swallowed, and
                // nothing is returned to the caller.
                NLog.LogManager.GetCurrentClassLogger().Error(ex);
            }
        }

        private static string GetExeLocalAppDataUserConfigPath(string fullExePath)
        {
            string localAppDataUserConfigPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            const string COMPANY_NAME = "示例科技有限公司";
            const string EXE_FULL_NAME = "SydaTia.exe";

            // Uppercasing makes the hash ignore path case, so "C:\Apps\x.exe" and "c:\apps\X.exe"
            // give the same folder.
            string exeCodeBase = "file:///" + fullExePath;
            exeCodeBase = exeCodeBase.ToUpperInvariant();

            MemoryStream ms = new MemoryStream();
            BinaryFormatter fmt = new BinaryFormatter();
            // The hash covers the serializer's bytes for the string, not its raw characters, so
            // that encoding decides the folder name.
            fmt.Serialize(ms, exeCodeBase);
            ms.Position = 0;
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            string exeCodeBaseNumber = ToBase32StringSuitableForDirName(sha1.ComputeHash(ms));

            ms.Dispose();
            sha1.Dispose();

            // Gives LocalAppData, then the company folder, then the exe name with "_Url_" and a
            // 32-character hash name.
            return Path.Combine(localAppDataUserConfigPath, COMPANY_NAME, EXE_FULL_NAME + "_Url_" + exeCodeBaseNumber);
        }

        /// <summary>
        /// 32 entries, so any 5-bit value 0..31 indexes it; 0 maps to 'a' and 26 to '0'.
        /// </summary>
        private static char[] s_Base32Char = { 'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z', '0', '1', '2', '3', '4', '5' };
        /// <summary>
        /// Creates a relative directory name out of an array of bytes.  The input
        /// array will typically be the result of a cryptographic hash (such as a
        /// SHA1 hash).  Note that the resulting string is not Base32 at all.
        /// </summary>
        /// <param name="buff">Byte array to be converted.</param>
        /// <returns>Largest possible string in O(n).</returns>
        /// <remarks>This algorithm is optimized for converting 20 characters,
        /// but will work with longer inputs.</remarks>
        private static string ToBase32StringSuitableForDirName(byte[] buff)
        {
            StringBuilder sb = new StringBuilder();
            byte b0, b1, b2, b3, b4;

            // Expand the 20 bytes into 4 5-byte chunks
            int i = 0;
            // Each 5-byte chunk of 40 bits becomes 8 characters of 5 bits, so a 20-byte SHA-1 hash
            // gives 32 characters; a short last chunk is padded with zero bytes, and an empty
            // array still runs once and yields "aaaaaaaa".
            do
            {
                b0 = (i < buff.Length) ? buff[i++] : (byte)0;
                b1 = (i < buff.Length) ? buff[i++] : (byte)0;
                b2 = (i < buff.Length) ? buff[i++] : (byte)0;
                b3 = (i < buff.Length) ? buff[i++] : (byte)0;
                b4 = (i < buff.Length) ? buff[i++] : (byte)0;

                /* Accumulate 5 bits into each of the first 5 bytes.*/
                sb.Append(s_Base32Char[b0 & 0x1F]);
                sb.Append(s_Base32Char[b1 & 0x1F]);
                sb.Append(s_Base32Char[b2 & 0x1F]);
                sb.Append(s_Base32Char[b3 & 0x1F]);
                sb.Append(s_Base32Char[b4 & 0x1F]);

                /* Accumulate the last 9 bits from all 5 bytes into the remaining 3 bytes */
                sb.Append(s_Base32Char[(((b0) & 0xe0) >> 5) | (((b3) & 0x60) >> 2)]);
                // Seventh character: the same pattern with b1 and b4.
                sb.Append(s_Base32Char[(((b1) & 0xe0) >> 5) | (((b4) & 0x60) >> 2)]);
                // b2's top 3 bits become the low bits of the eighth character, and the top bits of
                // b3 and b4 fill its bits 3 and 4, so each of the 40 bits is used once.
                b2 >>= 5;

                if (0 != ((b3) & 0x80)) b2 |= 0x08;
                if (0 != ((b4) & 0x80)) b2 |= 0x10;

                sb.Append(s_Base32Char[b2]);

            } while (i < buff.Length);

            return sb.ToString();
        }
    }
}

/*
 * Holds the SDK channel credentials and support address as constants, and reads the version and
 * API base address from the application's appSettings section each time they are accessed.
 */
using System.Configuration;

namespace SydaTia.Service
{
    public class Config
    {
        /// <summary>
        /// 租户通道。
        /// </summary>
        public const string RalbeVikSDKChannelID = "YOUR_SDK_CHANNEL_ID";

        public const string RalbeVikSDKKey = "YOUR_SDK_KEY";

        /// <summary>
        /// 技术支持网址。
        /// </summary>
        public const string SupportUrl = "https://meeting.selnovias.example/";

        public static string Version
        {
            // Returns null when the Version key is absent.
            get { return ConfigurationManager.AppSettings["Version"]; }
        }

        /// <summary>
        /// 基础服务地址。
        /// </summary>
        public static string APIBaseUrl => ConfigurationManager.AppSettings["APIBaseUrl"] ?? "https://api.selnovias.example";
    }
}

/*
 * Holds per-user settings persisted in user.config through ApplicationSettingsBase. One
 * synchronized instance is exposed as Default. Each property reads and writes the base indexer
 * under a key equal to its own name, which is converted from the DefaultSettingValue text when
 * nothing is stored. Changes stay in memory until Save() is called, which the login, proxy and
 * upgrade code each do after writing. Keys must match the property names exactly, because the base
 * class looks settings up by property name.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace SydaTia.Properties
{
    /// <summary>
    /// 用户设置（保存在用户配置文件 user.config 中）
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so property access is thread-safe; all callers share
        /// this one object.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        #region Properties

        /// <summary>
        /// 正在重启应用（启动时稍等上一个进程退出）
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsRestarting
        {
            // The settings provider turns the default text "False" into a bool when nothing was
            // saved, so the getter always sees a bool.
            get { return (bool)this["IsRestarting"]; }
            set { this["IsRestarting"] = value; }
        }

        /// <summary>
        /// 首次运行新版本时需从旧版本迁移用户设置
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool CallUpgrade
        {
            // Starts true in a new user.config, so a fresh settings file signals that older
            // settings may need migrating.
            get { return (bool)this["CallUpgrade"]; }
            set { this["CallUpgrade"] = value; }
        }

        /// <summary>
        /// 界面语言：zh-cn / en-us；为空时按系统语言
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Culture
        {
            get { return (string)this["Culture"]; }
            set { this["Culture"] = value; }
        }

        /// <summary>
        /// 记住的登录账号
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string StoredUserName
        {
            // Written by LoginService.SetUpUserInfo: the login name when remember or auto-login
            // was chosen, otherwise cleared to empty.
            get { return (string)this["StoredUserName"]; }
            set { this["StoredUserName"] = value; }
        }

        /// <summary>
        /// 记住的登录密码（MD5）
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string StoredPwd
        {
            // Holds whatever SetUpUserInfo received as loginPass, under the same rule as
            // StoredUserName; auto-login needs both to be non-empty.
            get { return (string)this["StoredPwd"]; }
            set { this["StoredPwd"] = value; }
        }

        /// <summary>
        /// 自动登录
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoLogin
        {
            // GetAutoLoginStatus treats this as on only when a stored name and password are also
            // present.
            get { return (bool)this["AutoLogin"]; }
            set { this["AutoLogin"] = value; }
        }

        /// <summary>
        /// 入会时使用的名字
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string JoinMeetingName
        {
            get { return (string)this["JoinMeetingName"]; }
            set { this["JoinMeetingName"] = value; }
        }

        /// <summary>
        /// 最近一次成功加入的会议号
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastSuccessStoredConferenceID
        {
            get { return (string)this["LastSuccessStoredConferenceID"]; }
            set { this["LastSuccessStoredConferenceID"] = value; }
        }

        /// <summary>
        /// 入会历史（"会议号#会议名称"，最多10条，最新的在最后）
        /// </summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public StringCollection HistoryConferenceIDs
        {
            // Serialized as XML; the default is an empty string array, so on first run the getter
            // returns an empty collection rather than null.
            get { return (StringCollection)this["HistoryConferenceIDs"]; }
            set { this["HistoryConferenceIDs"] = value; }
        }

        /// <summary>
        /// 代理设置方式：0 不使用代理；1 使用浏览器设置；2 使用用户自定义配置
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int ProxySettingType
        {
            // ProxySettingsWindow compares this with the ProxyModel.enumProxySettingType values;
            // the default of 1 selects the browser's settings.
            get { return (int)this["ProxySettingType"]; }
            set { this["ProxySettingType"] = value; }
        }

        /// <summary>
        /// 旧版本的“使用代理”设置
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ProxyEnable
        {
            get { return (bool)this["ProxyEnable"]; }
            set { this["ProxyEnable"] = value; }
        }

        /// <summary>
        /// 代理服务器地址
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyUrl
        {
            get { return (string)this["ProxyUrl"]; }
            set { this["ProxyUrl"] = value; }
        }

        /// <summary>
        /// 代理服务器端口
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyPort
        {
            // Kept as text; ProxySettingsWindow saves a custom proxy only when the port parses as
            // an int.
            get { return (string)this["ProxyPort"]; }
            set { this["ProxyPort"] = value; }
        }

        /// <summary>
        /// 代理用户名
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyUserName
        {
            get { return (string)this["ProxyUserName"]; }
            set { this["ProxyUserName"] = value; }
        }

        /// <summary>
        /// 代理密码
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyPassword
        {
            get { return (string)this["ProxyPassword"]; }
            set { this["ProxyPassword"] = value; }
        }

        /// <summary>
        /// 两周内不再提示升级
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool NoPromptInTwoWeeks
        {
            get { return (bool)this["NoPromptInTwoWeeks"]; }
            // Set from the checkbox when the user picks "later" in the upgrade popup.
            set { this["NoPromptInTwoWeeks"] = value; }
        }

        /// <summary>
        /// 上次检查升级的日期（yyyy-MM-dd）
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastCheckUpdateTime
        {
            // UpgradePopupWindow writes this as yyyy-MM-dd; it stays empty until then.
            get { return (string)this["LastCheckUpdateTime"]; }
            set { this["LastCheckUpdateTime"] = value; }
        }
        #endregion
    }
}

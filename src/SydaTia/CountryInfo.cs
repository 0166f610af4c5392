using System.Windows.Media.Imaging;

namespace SydaTia
{
    /// <summary>
    /// 电话邀请支持的国家/地区
    /// </summary>
    public class CountryInfo
    {
        #region Properties

        /// <summary>
        /// ISO 国家代码，如 CN
        /// </summary>
        public string ISOCountryCode { get; set; }

        /// <summary>
        /// 电话区号
        /// </summary>
        public string PhonePrefix { get; set; }

        public string CountryName { get; set; }

        /// <summary>
        /// 国旗图标
        /// </summary>
        public BitmapImage Image { get; set; }
        #endregion
    }
}

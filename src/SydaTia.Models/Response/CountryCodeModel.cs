namespace SydaTia.Models.Response
{
    /// <summary>
    /// 支持短信服务的国家
    /// </summary>
    public class CountryCodeModel : DataModel
    {
        #region Properties
        public string Country { get; set; }
        /// <summary>
        /// 国际电话区号
        /// </summary>
        public string CountryCode { get; set; }
        /// <summary>
        /// ISO 3166 三字母国家代码
        /// </summary>
        public string ISOCodes { get; set; }
        #endregion
    }
}

/*
 * Plain data carrier for a meeting protocol call: conference number, session and user identifiers,
 * credentials and tokens, site sign, timestamp and open-platform login data. It has no logic of
 * its own.
 */
namespace SydaTia
{
    public class ProtocolModel
    {
        public string ConfNo { get; set; }

        public string SID { get; set; }

        public string UID { get; set; }

        //CorpUID | LoginName
        public string CUID { get; set; }

        public string UName { get; set; }

        public string Token { get; set; }

        public string Password { get; set; }

        //会议协议类型 1:预约会议，2：立即会议，3：加入会议，4：进入会议室，5：桌面共享
        public int ProtocolType { get; set; }

        public string SiteSign { get; set; }

        /// <summary>
        /// Kept as a string, so its format is whatever the code that fills it writes.
        /// </summary>
        public string TimeStamp { get; set; }

        public string WebinarToken { get; set; }

        public string ZAK { get; set; }

        /// <summary>
        /// 开放平台APPKey
        /// </summary>
        public string OpenAPISiteSign { get; set; }

        /// <summary>
        /// 通过开放平台登陆的用户的UserId，根据名称加密得到哈希值
        /// </summary>
        public string OpenAPIUserId { get; set; }

        /// <summary>
        /// 通过开放平台登陆的用户的登陆帐号LoginName
        /// </summary>
        public string OpenAPILoginName { get; set; }

        /// <summary>
        /// 平台用户登陆的AccessToken
        /// </summary>
        public string RalbeVikAccessToken { get; set; }

    }


    
}

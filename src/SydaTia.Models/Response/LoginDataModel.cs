/*
 * Payload returned at login with account details and site capabilities. JsonProperty maps the
 * server's lowercase or prefixed keys onto descriptive names; unmapped properties rely on the
 * serializer's default matching. Nullable fields keep an absent key apart from a zero or false
 * value.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    public class LoginDataModel : DataModel
    {
        public string LoginName { get; set; }
        public string LoginPass { get; set; }
        /// <summary>
        /// 用户昵称
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// The three isSee capability values are ints, not bools, so callers compare them with
        /// numbers.
        /// </summary>
        [JsonProperty(PropertyName = "isseetuiliuoption")]
        public int SupportLiveStreaming { get; set; }
        [JsonProperty(PropertyName = "isseetuiliu")]
        public int SupportEnterpriseWebcast { get; set; }
        [JsonProperty(PropertyName = "isseediytuiliu")]
        public int SupportCustomWebcast { get; set; }
        public bool IsShareUser { get; set; }
        public bool IsSupportCreateNewUser { get; set; }
        public string PersonalRoom { get; set; }
        public int NumParties { get; set; }
        public string PmiId { get; set; }
        /// <summary>
        /// The t_userId and t_token keys fill UserId and Token here; MeetingDataModel maps the same
        /// keys to TUserID and TToken.
        /// </summary>
        [JsonProperty(PropertyName = "t_userId")]
        public string UserId { get; set; }
        [JsonProperty(PropertyName = "t_token")]
        public string Token { get; set; }
        public string ImgFile { get; set; }
        [JsonProperty(PropertyName = "site_url")]
        public string SiteURL { get; set; }
        /// <summary>
        /// Null:不需要修改初始密码(1:登录一次,0:修改密码后从数据库读取,不需要复位)
        /// 1：需要修改初始密码
        /// 0：不需修改初始密码
        /// </summary>
        [JsonProperty(PropertyName = "isFirst")]
        public int? PswdNotChanged { get; set; }
        /// <summary>
        /// 用户绑定的手机号码
        ///  如果未绑定，该字段的值为NULL
        /// </summary>
        [JsonProperty(PropertyName = "phone")]
        public string MobilePhoneNumber { get; set; }
        /// <summary>
        /// Nullable, so a missing or null key stays null instead of becoming 0.
        /// </summary>
        public int? IsSupportIm { get; set; }
        public string ImAccid { get; set; }
        public string ImToken { get; set; }
        /// <summary>
        /// 是否为并发模式
        /// </summary>
        [JsonProperty(PropertyName = "isConcurrency")]
        public bool? IsConcurrentMode { get; set; }
        /// <summary>
        /// 并发模式下的会议容量
        /// 在并发模式下，该值才有效
        /// </summary>
        [JsonProperty(PropertyName = "ccCapacity")]
        public uint? SiteConcurrentCount{get;set;}
        /// <summary>
        /// 并发模式下，会议最大容量（即用户购买的最大容量，线方式下该值可能大于 SiteConcurrentCount）
        /// 在普通模式下，该值无效
        /// </summary>
        [JsonProperty(PropertyName = "maxCapacity")]
        public uint? MeetingMaxCapacity { get; set; }
        public string DeptId { get; set; }
        /// <summary>
        /// Read as uint? here, while the request models send watermark as int or uint.
        /// </summary>
        [JsonProperty(PropertyName = "watermark")]
        public uint? IsSiteSupportWatermark { get; set; }
        /// <summary>
        /// These two values come from renamed keys; the user id next to them keeps its default
        /// name.
        /// </summary>
        [JsonProperty(PropertyName = "zoomLoginName")]
        public string ZoomAccountName { get; set; }
        [JsonProperty(PropertyName = "zoomLoginPass")]
        public string ZoomAccountPswd { get; set; }
        public string ZoomUserId { get; set; }
        public string UserEmail { get; set; }
        /// <summary>
        /// 强制修改密码（0：不强制使用，1：强制使用）
        /// </summary>
        [JsonProperty(PropertyName = "forceModifyPwd")]
        public int ForceModifyPswd { get; set; }
        /// <summary>
        /// 强制绑定手机（用户忘记密码使用手机验证码重置密码功能）
        /// 0：不强制
        /// 1：强制
        /// </summary>
        [JsonProperty(PropertyName = "mobileVerification")]
        public int SiteNeedBindMobilePhoneNumber { get; set; }
        /// <summary>
        /// 用户是否绑定手机
        /// 0：未绑定
        /// 1：已绑定
        /// </summary>
        [JsonProperty(PropertyName = "isBindPhone")]
        public int UserHasBoundMobilePhoneNumber { get; set; }
        /// <summary>
        /// 因为手机号码已经超过 10 个发送，本日禁止发送短信。
        /// 0：未禁止
        /// 1：已禁止
        /// </summary>
        public int DisableInviteBySMS { get; set; }
        /// <summary>
        /// Maps isseeinterpretation and, like the other isSee values, is an int.
        /// </summary>
        [JsonProperty(PropertyName = "isseeinterpretation")]
        public int IsSupportInterpretation { get; set; }
        /// <summary>
        /// 是否提示并发不足时自动扩容
        /// </summary>
        public bool AutoIncreaseCapacity { get; set; }
        /// <summary>
        /// 初始值限制为自动放大后的值
        /// </summary>
        public int InitCapacity { get; set; }
    }
}

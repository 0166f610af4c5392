/*
 * An authenticated request that sets, by meeting number, whether participants may join before the
 * host, the host and participant video options, and the host key. The video flags use 1 for on and
 * 2 for off, while OptionJbh uses 1 and 0.
 */
namespace SydaTia.Models.Request
{
    public class ZSConfDataModel : BaseTokenDataModel
    {
        #region Constructors

        public ZSConfDataModel(string userName, string password)
            : base(userName, password)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// 1：允许在主持人之前入会，0：不允许
        /// </summary>
        public int OptionJbh { get; set; }

        /// <summary>
        /// 1：开启主持人视频，2：关闭
        /// </summary>
        public int OptionVideoHost { get; set; }

        /// <summary>
        /// 1：开启参会者视频，2：关闭
        /// </summary>
        public int OptionVideoParticipants { get; set; }

        public string HostKey { get; set; }

        public string MeetingNumber { get; set; }

        #endregion
    }
}

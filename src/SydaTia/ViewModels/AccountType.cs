namespace SydaTia.ViewModels
{
    /// <summary>
    /// 登录用户的账号类型
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// 共享账号：预约时选择会议室（共享资源）
        /// </summary>
        Shared = 0,

        /// <summary>
        /// 独享账号：拥有专属会议室
        /// </summary>
        Exclusive = 1,

        /// <summary>
        /// 并发账号：按并发数开会
        /// </summary>
        Concurrent = 2,

        /// <summary>
        /// 公共会议（未登录，通过会议号入会）
        /// </summary>
        PublicMeeting = 3,
    }
}

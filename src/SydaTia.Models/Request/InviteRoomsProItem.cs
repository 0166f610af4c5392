/*
 * One meeting-room terminal to invite, identified by its registration code, plus a flag that
 * controls automatic calling.
 */
namespace SydaTia.Models.Request
{
    public class InviteRoomsProItem
    {
        #region Properties

        /// <summary>
        /// 会议室终端注册码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 1：自动呼叫
        /// </summary>
        public int AutoCall { get; set; }

        #endregion
    }
}

/*
 * The smallest room payload, holding only the integer id; RoomBasicDataModel builds on it.
 */
namespace SydaTia.Models.Response
{
    public class RoomLightBasicDataModel : DataModel
    {
        #region Properties

        /// <summary>
        /// 会议室ID
        /// </summary>
        public int RoomId { get; set; }

        #endregion
    }
}

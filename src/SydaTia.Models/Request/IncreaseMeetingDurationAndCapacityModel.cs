/*
 * A request that names a meeting by its number, with the minutes to extend it by and the capacity
 * to add.
 */
namespace SydaTia.Models.Request
{
    public class IncreaseMeetingDurationAndCapacityModel
    {
        public string MeetingNumber { get; set; }

        /// <summary>
        /// 延长时长（分钟）
        /// </summary>
        public int Duration { get; set; }

        /// <summary>
        /// 增加的容量
        /// </summary>
        public int Capacity { get; set; }
    }
}

/*
 * Meeting details payload. StartTime and CallOut are nullable, so an absent key stays null, while
 * Pstn and Im default to false when missing.
 */
using System;
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    public class MeetingWithoutLoginModel : DataModel
    {
        public DateTime? StartTime { get; set; }
        public string Content { get; set; }
        public bool Pstn { get; set; }
        public bool? CallOut { get; set; }
        public string JoinUrl { get; set; }
        public string ConfName { get; set; }
        public bool Im { get; set; }
        /// <summary>
        /// 会议密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 会议时长
        /// </summary>
        public int Duration { get; set; }
    }
}

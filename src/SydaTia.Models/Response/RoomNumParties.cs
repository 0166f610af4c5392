/*
 * DataModel payload holding a list of integer capacities.
 */
using System.Collections.Generic;

namespace SydaTia.Models.Response
{
    public class RoomNumParties:DataModel
    {
        public RoomNumParties()
        {
            // Starts empty so a new instance never exposes a null list before anything is
            // assigned.
            NumParties = new List<int>();
        }

        /// <summary>
        /// 已经在使用的会议室容量
        /// </summary>
        public List<int> NumParties { get; set; }
    }
}

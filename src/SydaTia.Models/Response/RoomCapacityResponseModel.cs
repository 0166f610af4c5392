/*
 * DataModel payload listing RoomCapacityModel entries under NumParties.
 */
using System.Collections.Generic;

namespace SydaTia.Models.Response
{
    public class RoomCapacityResponseModel :DataModel
    {
        public List<RoomCapacityModel> NumParties { get; set; }
    }
}

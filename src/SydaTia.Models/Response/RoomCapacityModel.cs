/*
 * Pairs an integer capacity with an available count, read from the num_partis and num_counts keys.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    public class RoomCapacityModel
    {
        [JsonProperty(PropertyName = "num_partis")]
        public int Capacity { get; set; }
        [JsonProperty(PropertyName = "num_counts")]
        public int AvailableCount { get; set; }
    }
}

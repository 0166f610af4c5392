/*
 * SimpleResult plus the integer read from the remainNumPartis JSON key.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    public class LeftConcurrentCountModel : SimpleResult
    {
        [JsonProperty(PropertyName = "remainNumPartis")]
        public int LeftConcurrentCount { get; set; }

    }
}

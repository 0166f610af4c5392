/*
 * Response shape whose snake_case property names match the JSON keys directly, so no JsonProperty
 * attributes are needed.
 */
namespace SydaTia.Models.Response
{
    public class ConfRemaindTimeResult
    {
        #region Properties

        public string Status { get; set; }

        public int excess_time { get; set; }

        public int remaind_time { get; set; }

        public string message_cn { get; set; }

        public string message_en { get; set; }
        #endregion
    }
}

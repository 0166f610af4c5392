/*
 * Recursive department node: Children holds nested nodes of the same type, and Parent is read from
 * the JSON key spelled perent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SydaTia.Models.Response
{
    public class OrganizationStructure : DataModel
    {
        public uint Id { get; set; }
        public string DeptName { get; set; }
        /// <summary>
        /// 目录的层级关系编码
        /// </summary>
        public string Level { get; set; }

        [JsonProperty(PropertyName = "perent")]
        public uint Parent { get; set; }

        /// <summary>
        /// Null when the JSON omits the key; leaf nodes may also arrive with an empty list.
        /// </summary>
        public List<OrganizationStructure> Children { get; set; }
    }
}

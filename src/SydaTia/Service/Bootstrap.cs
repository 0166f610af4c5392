/*
 * Sets process-wide Json.NET defaults, so every JsonConvert call without its own settings writes
 * indented JSON, omits type names and camel-cases property names, turning NickName into nickName.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SydaTia.Service
{
    public static class Bootstrap
    {
        /// <summary>
        /// 初始化系统。
        /// </summary>
        public static void Initialize()
        {
            //HttpRestClient与JSON交互设置默认属性
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                TypeNameHandling = TypeNameHandling.None,
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
        }
    }
}

/*
 * Two paged, token-bearing contact queries: one filtered by a department id, the other by
 * keywords. Both send the page index as an unsigned number under the JSON key page, so it cannot
 * be negative.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class GetContactsByDeptIdModel:BaseTokenDataModel
    {
        #region Constructors

        public GetContactsByDeptIdModel() { }

        public GetContactsByDeptIdModel(string userName, string pswd)
            : base(userName, pswd)
        {
        }
        #endregion Constructors
        [JsonProperty(PropertyName="page")]
        public uint PageIndex { get; set; }
        public string DeptId { get; set; }
    }
    /// <summary>
    /// 根据关键词查找联系人
    /// </summary>
    public class SearchContactsModel : BaseTokenDataModel
    {
        #region Constructors

        public SearchContactsModel() { }

        public SearchContactsModel(string userName, string pswd)
            : base(userName, pswd)
        {
        }
        #endregion Constructors
        [JsonProperty(PropertyName = "page")]
        public uint PageIndex { get; set; }
        public string KeyWords { get; set; }
    }
}

/*
 * One page of contacts. The list itself comes from ResultWithListData; this class adds the current
 * page, the page count and the total contact count.
 */
namespace SydaTia.Models.Response
{
    /// <summary>
    /// 分页的联系人列表
    /// </summary>
    public class ContactListModel : ResultWithListData<ContactsItemModel>
    {
        #region Properties
        public uint CurrentPage { get; set; }
        public uint TotalPages { get; set; }
        public uint TotolContacts { get; set; }
        #endregion
    }
}

/*
 * One address-book contact item with UserId, NickName, DeptId, ImAccid and ImgFile, as found in
 * the contact list result.
 */
namespace SydaTia.Models.Response
{
    /// <summary>
    /// 通讯录联系人
    /// </summary>
    public class ContactsItemModel : DataModel
    {
        #region Properties
        public string UserId { get; set; }
        public string NickName { get; set; }
        public string DeptId { get; set; }
        public string ImAccid { get; set; }
        public string ImgFile { get; set; }
        #endregion
    }
}

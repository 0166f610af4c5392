/*
 * Display details, nickname and image file, that are looked up for an IM account.
 */
namespace SydaTia.Models.Response
{
    /// <summary>
    /// IM账号对应的用户
    /// </summary>
    public class ImUserNameModel : DataModel
    {
        #region Properties
        public string NickName { get; set; }
        public string ImgFile { get; set; }
        #endregion
    }
}

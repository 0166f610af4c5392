/*
 * A response item that holds only the image file of a user's avatar.
 */
namespace SydaTia.Models.Response
{
    /// <summary>
    /// 用户头像
    /// </summary>
    public class ImageDataModel : DataModel
    {
        #region Properties
        public string ImgFile { get; set; }
        #endregion
    }
}

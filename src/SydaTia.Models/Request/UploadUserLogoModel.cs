/*
 * An authenticated request with no fields of its own: it carries only what BaseTokenDataModel
 * holds.
 */
namespace SydaTia.Models.Request
{
    public class UploadUserLogoModel : BaseTokenDataModel
    {
        #region Constructors

        public UploadUserLogoModel(string userName, string password)
            : base(userName, password)
        {
        }

        #endregion
    }
}

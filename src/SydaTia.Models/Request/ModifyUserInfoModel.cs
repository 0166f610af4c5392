/*
 * An authenticated request that carries a new nickname and email. The constructor hands the
 * credentials to BaseTokenDataModel.
 */
namespace SydaTia.Models.Request
{
    public class ModifyUserInfoModel : BaseTokenDataModel
    {
        #region Constructors

        public ModifyUserInfoModel(string userName, string password)
            : base(userName, password)
        {
        }

        #endregion

        #region Properties

        public string NickName { get; set; }

        public string Email { get; set; }

        #endregion
    }
}

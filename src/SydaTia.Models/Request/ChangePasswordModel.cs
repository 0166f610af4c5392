/*
 * Carries OldPassword and NewPassword beside the token built from the login name and hashed
 * password given to the constructor.
 */
namespace SydaTia.Models.Request
{
    public class ChangePasswordModel:BaseTokenDataModel
    {
        #region Constructors

        public ChangePasswordModel() { }

        public ChangePasswordModel(string userName, string password)
            : base(userName, password)
        {
        }

        #endregion

        #region Properties
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }

        #endregion
    }
}

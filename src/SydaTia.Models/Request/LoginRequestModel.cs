namespace SydaTia.Models.Request
{
    /// <summary>
    /// Password login (appapi/login): only the token trio, signed with md5(password)
    /// </summary>
    public class LoginRequestModel : BaseTokenDataModel
    {
        #region Constructors

        public LoginRequestModel() { }

        public LoginRequestModel(string userName, string hashedPassword)
            : base(userName, hashedPassword)
        {
        }

        #endregion
    }
}

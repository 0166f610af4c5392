/*
 * Token-only request that adds no fields, so the body is just the inherited login name, token and
 * timestamp.
 */
namespace SydaTia.Models.Request
{
    public class GetContactsModel : BaseTokenDataModel
    {
        #region Constructors

        public GetContactsModel() { }

        public GetContactsModel(string userName, string pswd)
            : base(userName, pswd)
        {
        }
        #endregion
    }
}

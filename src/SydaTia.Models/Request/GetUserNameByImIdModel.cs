/*
 * Token-bearing request that adds one string, Accid, sent under the serializer's default name.
 */
namespace SydaTia.Models.Request
{
    public class GetUserNameByImIdModel:BaseTokenDataModel
    {
        #region Constructors
        public GetUserNameByImIdModel() { }
        public GetUserNameByImIdModel(string userName, string pswd)
            : base(userName, pswd)
        {
        }
        #endregion
        public string Accid { get; set; }
    }

    
}

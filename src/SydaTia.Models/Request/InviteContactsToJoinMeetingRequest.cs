/*
 * An authenticated request that invites contacts into a meeting. The constructor passes the user
 * name and password to BaseTokenDataModel.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class InviteContactsToJoinMeetingRequest : BaseTokenDataModel
    {
        #region Constructors

        public InviteContactsToJoinMeetingRequest(string userName, string password)
            : base(userName, password)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Serialized under the JSON name virConfId rather than the property name.
        /// </summary>
        [JsonProperty(PropertyName = "virConfId")]
        public string VirtualMeetingId { get; set; }

        /// <summary>
        /// 联系人的 userId，逗号分隔
        /// </summary>
        public string Contacts { get; set; }

        #endregion
    }
}

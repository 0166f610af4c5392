/*
 * Token-bearing request that identifies a meeting by an unsigned virtual id, serialized as
 * virConfId.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class GetMeetingHasInvitedContactsRequestModel : BaseTokenDataModel
    {
        #region Constructors
        public GetMeetingHasInvitedContactsRequestModel() { }
        public GetMeetingHasInvitedContactsRequestModel(string userName, string pswd)
            : base(userName, pswd)
        {
        }
        #endregion
        #region Properties
        [JsonProperty(PropertyName="virConfId")]
        public uint VirtualMeetingId { get; set; }
        #endregion Properties
    }
}

/*
 * Adds a MeetingNumber to the inherited token; only the implicit parameterless constructor exists.
 */
namespace SydaTia.Models.Request
{
    public class GetAccountAblityModel : BaseTokenDataModel
    {
        public string MeetingNumber { get; set; }
    }
}

/*
 * A request body that holds only the number of the webinar whose webcast information is being
 * requested.
 */
namespace SydaTia.Models.Request
{
    public class GetWebcastInfoRequestModel
    {
        public string WebinarNo { get; set; }
    }
}

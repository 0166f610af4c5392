/*
 * DataModel payload with a string ConfId, a template type, an integer message type and content
 * text.
 */
namespace SydaTia.Models.Response
{
    public class InvitaionReponseDataModel : DataModel
    {
        public string ConfId { get; set; }
        public string TemplateType { get; set; }
        public int MessageType { get; set; }
        public string Content { get; set; }
    }
}

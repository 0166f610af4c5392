/*
 * Terminal payload with a registration code and a display name.
 */
namespace SydaTia.Models.Response
{
    public class RoomsTerminalInfoBaseModel:DataModel
    {
        public string RegistrationCode { get; set; }
        public string TerminalName { get; set; }
    }
}

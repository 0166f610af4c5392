namespace SydaTia.Models.Request
{
    /// <summary>
    /// Lower-case property names; isStart is a string, not a bool.
    /// </summary>
    public class ConfRemaindModels
    {
        public string meetingNumber { get; set; }
        public string isStart { get; set; }
    }
}

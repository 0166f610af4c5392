/*
 * DataModel payload holding only a meeting number string.
 */
namespace SydaTia.Models.Response
{
    public class MeetingNumberBasicDataModel : DataModel
    {
        #region Properties
        public string MeetingNumber { get; set; }
        #endregion Properties
    }
}

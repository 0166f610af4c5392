/*
 * An authenticated request that records one client event. Device, System, AppName and AppVersion
 * describe the sender, and EventType and EventDetail describe what happened.
 */
namespace SydaTia.Models.Request
{
    public class SaveEventLogModel : BaseTokenDataModel
    {
        #region Constructors

        public SaveEventLogModel(string userName, string password)
            : base(userName, password)
        {
        }

        #endregion

        #region Properties

        public string Device { get; set; }

        public string System { get; set; }

        public string AppName { get; set; }

        public string AppVersion { get; set; }

        public string EventType { get; set; }

        public string EventDetail { get; set; }

        #endregion
    }
}

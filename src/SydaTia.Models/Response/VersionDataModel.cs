/*
 * Update-check reply: new version id, Chinese and English title and message variants, remarks, an
 * update URL, the file's MD5 text and a string remind level.
 */
namespace SydaTia.Models.Response
{
    public class VersionDataModel : DataModel
    {
        #region Properties

        public string NewVersionId { get; set; }

        public string UpdateMessage { get; set; }

        public string UpdateTitle { get; set; }
        public string UpdateMessageEN { get; set; }

        public string UpdateTitleEN { get; set; }

        public string Remarks { get; set; }

        public string UpdateUrl { get; set; }

        public string FileMd5 { get; set; }

        public string RemindLevel { get; set; }

        #endregion
    }
}

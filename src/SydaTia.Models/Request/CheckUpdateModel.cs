/*
 * Update-check request: the caller supplies the current version, and getter-only properties return
 * fixed system and product names.
 */
namespace SydaTia.Models.Request
{
    public class CheckUpdateModel
    {
        public CheckUpdateModel(string currentVersion)
        {
            VersionId = currentVersion;
        }

        public string SystemName { get { return "windows"; } }

        public string ProductName { get { return "DCClouds"; } }

        public string VersionId { get; set; }
    }
}

/*
 * Plain holder for five settable strings that describe a build, including branch and commit.
 */
namespace SydaTia
{
    class DetailVersionInfo
    {
        public string BuildTime { get; set; }
        public string bSDK { get; set; }
        public string zSDK { get; set; }
        public string Branch { get; set; }
        public string Commit { get; set; }
    }
}

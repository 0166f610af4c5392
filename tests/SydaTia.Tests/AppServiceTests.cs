using System.IO;
using SydaTia.Service;
using SydaTia.ServiceLogic;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// Version check (clientapi/checkVersion) with the version of App.config, and the download of the offered installer.
    /// </summary>
    [Collection("ApiServer")]
    public class AppServiceTests
    {
        [Fact]
        public void NewerVersionIsOffered()
        {
            var result = new AppService().GetNewestVersionInformation();

            Assert.Equal("1.1.0", result.Data.NewVersionId);
            // The update URL is built on Config.APIBaseUrl, so it follows App.config's base URL.
            Assert.Equal(SydaTia.Service.Config.APIBaseUrl + "/downloads/SydaTia-1.1.0.exe", result.Data.UpdateUrl);
        }

        [Fact]
        public void InstallerDownloadsAndAMissingOneIsAnError()
        {
            // GetTempFileName creates an empty file, so a non-zero length proves the download
            // wrote to it.
            string path = Path.GetTempFileName();
            // Success returns 0. An unknown file raises a RalbeVikException rather than returning
            // a code.
            Assert.Equal(0, new RalbeVikWebClient().DownloadFile(Config.APIBaseUrl + "/downloads/SydaTia-1.1.0.exe", path));
            Assert.True(new FileInfo(path).Length > 0);

            Assert.ThrowsAny<RalbeVikException>(() => new RalbeVikWebClient().DownloadFile(Config.APIBaseUrl + "/downloads/SydaTia-9.9.9.exe", path));
        }
    }
}

using SydaTia.ServiceLogic;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// Version check (clientapi/checkVersion) with the version of App.config.
    /// </summary>
    [Collection("ApiServer")]
    public class AppServiceTests
    {
        [Fact]
        public void NewerVersionIsOffered()
        {
            var result = new AppService().GetNewestVersionInformation();

            Assert.Equal("1.1.0", result.Data.NewVersionId);
            Assert.Equal(SydaTia.Service.Config.APIBaseUrl + "/downloads/SydaTia-1.1.0.exe", result.Data.UpdateUrl);
        }
    }
}

using System;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// Starts the platform API stand-in (stubs/ApiServer) in process on the loopback port of App.config's APIBaseUrl,
    /// which is where the client (Config.APIBaseUrl) sends its requests, and initialises the client's JSON settings as the app does.
    /// </summary>
    public class ApiServerFixture : IDisposable
    {
        public ApiServer.Server Server { get; }

        public ApiServerFixture()
        {
            // The client's JSON settings must be in place before the first request is made.
            SydaTia.Service.Bootstrap.Initialize();
            Server = new ApiServer.Server();
            // The port is taken from the configured URL, so requests built on Config.APIBaseUrl
            // reach this server.
            Server.Start(new Uri(SydaTia.Service.Config.APIBaseUrl).Port);
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    /// <summary>Test classes marked [Collection("ApiServer")] share one running server.</summary>
    [CollectionDefinition("ApiServer")]
    public class ApiServerCollection : ICollectionFixture<ApiServerFixture>
    {
    }
}

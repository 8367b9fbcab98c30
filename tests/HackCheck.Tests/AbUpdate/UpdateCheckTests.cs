using AbUpdate;
using AbUpdate.Model;
using AbUpdate.Model.Enums;
using AbUpdate.Model.Interfaces;
using AbUpdate.Model.Models;
using AbUpdate.Model.Remote;
using AlbeLix.Models;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xunit;

namespace HackCheck.Tests.AbUpdate
{
    /// <summary>
    /// The update check as the program joins it, against the update server's stand-in, whose
    /// catalogue holds HackCheck (product 42) in version 1.5.
    /// </summary>
    public class UpdateCheckTests : IClassFixture<RunningStubServer>
    {
        private readonly RunningStubServer _server;

        public UpdateCheckTests(RunningStubServer server)
        {
            _server = server;
            AbUpdateFacade.RemoteUpdateHost = server.Address;
        }

        private static Task<UpdateCheckResult> CheckForUpdateAsync(int appId, double version)
        {
            var log = new TestLog();
            var appInformation = new AppInformation { AppId = appId, AppName = "HackCheck", Version = version, Purpose = Purpose.Website, PromoTag = string.Empty };
            IAbUpdateManager manager = new AbUpdateManager(log, new RemoteUpdateService(log, new RemoteUpdateEndpoint(appInformation, log, AbUpdateFacade.RemoteUpdateHost, AbUpdateFacade.UpdateToken), AbUpdateFacade.GetDownloadDirectory(appInformation)));

            return manager.CheckForUpdateAsync(appInformation, CultureInfo.GetCultureInfo("en-US"), false);
        }

        [Fact]
        public async Task OlderVersionGetsTheNewerOne()
        {
            var result = await CheckForUpdateAsync(42, 1.0);

            Assert.True(result.IsUpdateAvailable);
            Assert.Equal(1.5, result.UpdateVersion);
            Assert.Equal(UpdateType.DirectDownload, result.UpdateType);
            Assert.Equal(new Uri(_server.Address + "/updates/HackCheck-1.5.zip"), result.UpdateUri);
        }

        [Fact]
        public async Task NewestVersionGetsNone()
        {
            var result = await CheckForUpdateAsync(42, 1.5);

            Assert.False(result.IsUpdateAvailable);
            Assert.Null(result.UpdateUri);
        }
    }
}

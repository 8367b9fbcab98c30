using AbUpdate;
using AbUpdate.Model;
using AbUpdate.Model.Enums;
using AbUpdate.Model.Interfaces;
using AbUpdate.Model.Models;
using AbUpdate.Model.Remote;
using AbUpdate.Model.Remote.Interfaces;
using AlbeLix.Models;
using AlbeLix.Models.Remote.Models;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace HackCheck.Tests.AbUpdate
{
    /// <summary>
    /// The update check as the program joins it, against the update server's stand-in, whose
    /// catalogue holds HackCheck (product 42) in version 1.5; answers and downloads the stand-in
    /// doesn't give are given by the fixed ones below.
    /// </summary>
    public class UpdateCheckTests : IClassFixture<RunningStubServer>
    {
        private static readonly AppInformation _hackCheck10 = new AppInformation { AppId = 42, AppName = "HackCheck", Version = 1.0, Purpose = Purpose.Website, PromoTag = string.Empty };

        private static readonly CultureInfo _english = CultureInfo.GetCultureInfo("en-US");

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

        [Theory]
        [InlineData("")]
        [InlineData("{\"updates\":[]}")]
        [InlineData("{\"updates\":[{\"product\":{\"productId\":42,\"name\":\"HackCheck\"},\"version\":1.5,\"type\":\"downloadupdate\"}]}")]
        public void AnswerWithoutAnUpdateAddressOffersNoUpdate(string data)
        {
            using var folder = new TempFolder();
            var service = new RemoteUpdateService(new TestLog(), new FixedAnswer(data), folder.Path);
            UpdateDownloadState? state = null;

            Assert.False(service.CheckForUpdate(_hackCheck10, _english, false).IsUpdateAvailable);
            service.DownloadUpdate(_hackCheck10, _english, false, e => state = e.UpdateDownloadState);
            Assert.Equal(UpdateDownloadState.Error, state);
        }

        [Fact]
        public void InterruptedDownloadIsTakenUpAgain()
        {
            using var folder = new TempFolder();
            // Nothing listens on port 1, so the first download stays unfinished.
            var service = new RemoteUpdateService(new TestLog(), new FixedAnswer("{\"updates\":[{\"product\":{\"productId\":42,\"name\":\"HackCheck\"},\"url\":\"http://127.0.0.1:1/updates/HackCheck-1.5.zip\"}]}"), folder.Path);

            service.DownloadUpdate(_hackCheck10, _english, false, _ => { });
            service.DownloadUpdate(_hackCheck10, _english, false, _ => { });

            Assert.Single(Directory.GetFiles(folder.Path, "*.part"));
        }

        [Fact]
        public async Task ArchiveThatDoesNotUnpackIsReportedAsError()
        {
            using var folder = new TempFolder();
            var file = Path.Combine(folder.Path, "setup.zip");
            File.WriteAllText(file, "not an archive");
            UpdateDownloadState? state = null;

            await new AbUpdateManager(new TestLog(), new FinishedDownload(file)).RetrieveUpdateAsync(_hackCheck10, _english, false, e => state = e.UpdateDownloadState);

            Assert.Equal(UpdateDownloadState.Error, state);
        }

        /// <summary>
        /// An update server that answers every request with the same data part.
        /// </summary>
        private sealed class FixedAnswer : IRemoteUpdateEndpoint
        {
            private readonly string _data;

            public FixedAnswer(string data)
            {
                _data = data;
            }

            public RemoteEndpointResponse Request(RemoteEndpointRequest request) => new RemoteEndpointResponse(200, string.Empty, _data, null);
        }

        /// <summary>
        /// An update service whose download of the given file has just finished.
        /// </summary>
        private sealed class FinishedDownload : IRemoteUpdateService
        {
            private readonly string _file;

            public FinishedDownload(string file)
            {
                _file = file;
            }

            public UpdateCheckResult CheckForUpdate(AppInformation appInformation, CultureInfo cultureInfo, bool debug) => null;

            public void DownloadUpdate(AppInformation appInformation, CultureInfo cultureInfo, bool debug, Action<UpdateDownloadEventData> downloadCallback)
            {
                downloadCallback(new UpdateDownloadEventData { FileDestination = _file, FileDirectory = Path.GetDirectoryName(_file), FileName = Path.GetFileName(_file), UpdateDownloadState = UpdateDownloadState.Finished });
            }
        }
    }
}

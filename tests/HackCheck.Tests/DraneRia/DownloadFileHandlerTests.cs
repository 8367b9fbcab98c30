using AlbeLix.Models;
using DraneRia.Core;
using DraneRia.Data;
using DraneRia.FileHandler;
using System;
using System.IO;
using Xunit;

namespace HackCheck.Tests.DraneRia
{
    public class DownloadFileHandlerTests
    {
        private static readonly Uri _updateUri = new Uri("http://127.0.0.1/files/update.zip");

        [Fact]
        public void NewDownloadOfATakenNameGetsTheNextFreeNumber()
        {
            using var folder = new TempFolder();
            File.WriteAllText(Path.Combine(folder.Path, "setup.zip"), "old");

            var first = new DownloadItemData(_updateUri, folder.Path, "setup.zip", true);
            var second = new DownloadItemData(_updateUri, folder.Path, "setup.zip", true);

            Assert.Equal("setup(1).zip", first.FileName);
            Assert.Equal("setup(2).zip", second.FileName);
            Assert.Equal("old", File.ReadAllText(Path.Combine(folder.Path, "setup.zip")));
            Assert.True(File.Exists(Path.Combine(folder.Path, "setup(2).zip.part")));
        }

        [Fact]
        public void DownloadThatReplacesDeletesTheOldFiles()
        {
            using var folder = new TempFolder();
            File.WriteAllText(Path.Combine(folder.Path, "setup.zip"), "old");
            File.WriteAllText(Path.Combine(folder.Path, "setup.zip.part"), "old part");

            var data = new DownloadItemData(_updateUri, folder.Path, "setup.zip", false);

            Assert.Equal("setup.zip", data.FileName);
            Assert.Equal(0, new FileInfo(Path.Combine(folder.Path, "setup.zip")).Length);
            Assert.Equal(0, new FileInfo(Path.Combine(folder.Path, "setup.zip.part")).Length);
        }

        [Fact]
        public void FinishingMovesThePartFileToTheFinalName()
        {
            using var folder = new TempFolder();
            var handler = new DownloadFileHandler(folder.Path, "setup.zip", true);
            File.WriteAllBytes(handler.DestinationPath + ".part", new byte[] { 1, 2, 3 });

            handler.FinishDownloadFile();

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(handler.DestinationPath));
            Assert.False(File.Exists(handler.DestinationPath + ".part"));
        }

        [Theory]
        [InlineData("http://127.0.0.1/files/update.zip", "update.zip")]
        [InlineData("http://127.0.0.1/", "127.0.0.1")]
        public void DownloadWithoutAGivenNameTakesItFromTheAddress(string address, string fileName)
        {
            using var folder = new TempFolder();

            var data = new DownloadItemData(new Uri(address), folder.Path);

            Assert.Equal(fileName, data.FileName);
            Assert.True(File.Exists(Path.Combine(folder.Path, fileName + ".part")));
        }

        [Fact]
        public void PartlyDownloadedFileCountsTheDataOfItsPartFile()
        {
            using var folder = new TempFolder();
            var handler = new DownloadFileHandler(folder.Path, "setup.zip", true);
            File.WriteAllBytes(handler.DestinationPath + ".part", new byte[] { 1, 2, 3 });
            var state = new DownloadItemState();
            state.ChangeWithoutNotification(DownloadState.Stopped, 10, 3);

            Assert.True(handler.IsAlreadyStarted());
            Assert.Equal(3, handler.GetAlreadyDownloadedSize());
            Assert.Equal(3, handler.FileSize);
            Assert.False(handler.IsFinished(state));
        }

        [Fact]
        public void SavedDownloadKeepsItsStateAndItsPartFileWhenMoved()
        {
            using var folder = new TempFolder();
            var item = new DownloadItem(new AppInformation(), new DownloadItemData(_updateUri, folder.Path, "setup.zip", true));
            item.State.ChangeWithoutNotification(DownloadState.Stopped, 10, 3);
            File.WriteAllBytes(item.DownloadData.GetFileHandler().DestinationPath + ".part", new byte[] { 1, 2, 3 });
            var stateFile = Path.Combine(folder.Path, "setup.state");
            DownloadStateSerializer.Serialize(item, stateFile);

            var saved = DownloadStateSerializer.Deserialize(stateFile);
            var moved = Path.Combine(folder.Path, "moved", "setup.zip");
            saved.DownloadData.GetFileHandler().MoveDownloadFile(moved);

            Assert.Equal(DownloadState.Stopped, saved.State.State);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(moved + ".part"));
        }
    }
}

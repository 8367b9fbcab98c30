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
    }
}

/*
 * Writes an object as JSON into one named entry of a new zip file and reads it back by entry name.
 * Both sides must pass the same password, which SharpZipLib uses to encrypt and decrypt the entry.
 */
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Text.Json;

namespace AlbeLix.Helper
{
    /// <summary>
    /// Keeps an object as JSON in one entry of a password-protected zip file.
    /// </summary>
    public static class ZippedJsonSerializationHelper
    {
        public static void SerializeToFileInZip<T>(T data, string entryName, string zipPath, string password)
        {
            var directory = Path.GetDirectoryName(zipPath);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);

            // File.Create replaces any existing file, so afterwards the zip holds only this one
            // entry. Disposing the stream finishes the archive.
            using var zipStream = new ZipOutputStream(File.Create(zipPath));
            zipStream.Password = password;
            zipStream.PutNextEntry(new ZipEntry(entryName));
            JsonSerializer.Serialize(zipStream, data);
            zipStream.CloseEntry();
        }

        public static T DeserializeFromFileInZip<T>(string entryName, string zipPath, string password)
        {
            using var zipFile = new ZipFile(zipPath) { Password = password };
            // A missing entry raises FileNotFoundException naming the entry, rather than giving a
            // default value.
            var entry = zipFile.GetEntry(entryName) ?? throw new FileNotFoundException("Entry not found in zip file", entryName);

            using var entryStream = zipFile.GetInputStream(entry);
            return JsonSerializer.Deserialize<T>(entryStream);
        }
    }
}

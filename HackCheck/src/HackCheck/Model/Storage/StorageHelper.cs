using System;
using System.IO;
using System.Text.Json;

namespace HackCheck.Model.Storage
{
    /// <summary>
    /// Keeps the storage classes (EmailStorage, BreachStorage, GlobalStorage) as JSON files, one per
    /// class and named after it, in the program's data folder.
    /// </summary>
    public static class StorageHelper
    {
        private static readonly JsonSerializerOptions _serializerOptions = new JsonSerializerOptions { WriteIndented = true };
        private static readonly object _lock = new object();

        /// <summary>
        /// The folder of the files; the App sets it to the program's data folder at start.
        /// </summary>
        public static string Folder { get; set; }

        /// <summary>
        /// A missing or unreadable file gives a new, empty storage object.
        /// </summary>
        public static T Load<T>() where T : new()
        {
            lock (_lock)
            {
                try
                {
                    var path = GetPath<T>();
                    return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), _serializerOptions) ?? new T() : new T();
                }
                catch (Exception)
                {
                    return new T();
                }
            }
        }

        public static void Save<T>(T storage)
        {
            lock (_lock)
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllText(GetPath<T>(), JsonSerializer.Serialize(storage, _serializerOptions));
            }
        }

        /// <summary>
        /// The date of the newest breach that the scan has seen in the breach database.
        /// </summary>
        public static DateTime GetLastBreachDate()
        {
            return Load<GlobalStorage>().LastBreachDate;
        }

        private static string GetPath<T>()
        {
            return Path.Combine(Folder, typeof(T).Name + ".json");
        }
    }
}

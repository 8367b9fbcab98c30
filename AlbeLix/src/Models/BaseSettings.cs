/*
 * Stores settings as indented JSON. Load reads a file into BaseSettings or a derived type and
 * remembers the path, and Save writes the object back to that path. FilePath is left out of the
 * JSON, so it must come from the constructor or from Load.
 */
using AlbeLix.Interfaces;
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AlbeLix.Models
{
    /// <summary>
    /// Settings stored as a JSON file at the path given; derived classes add their own properties.
    /// </summary>
    public class BaseSettings : ISettings
    {
        /// <summary>
        /// One shared options instance serves every load and save; System.Text.Json caches type
        /// metadata per options object.
        /// </summary>
        private static readonly JsonSerializerOptions _serializerOptions = new JsonSerializerOptions { WriteIndented = true };

        [JsonIgnore]
        public string FilePath { get; set; }

        public string Language { get; set; }

        public double Version { get; set; }

        /// <summary>
        /// Defaults to true, so a new object, or a file that lacks this property, has automatic
        /// updates switched on.
        /// </summary>
        public bool IsAutomaticUpdateEnabled { get; set; } = true;

        public double? MainWindowWidth { get; set; }
        public double? MainWindowHeight { get; set; }
        public double? MainWindowLeft { get; set; }
        public double? MainWindowTop { get; set; }

        public bool IsMainWindowMaximized { get; set; }

        public bool IsExpired { get; set; }

        public BaseSettings(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>
        /// Used when deserializing; FilePath stays null until Load sets it.
        /// </summary>
        public BaseSettings()
        { }

        /// <summary>
        /// Returns null when the file is missing or can't be read.
        /// </summary>
        public static BaseSettings Load(string filePath)
        {
            return Load<BaseSettings>(filePath);
        }

        public static T Load<T>(string filePath) where T : BaseSettings
        {
            try
            {
                // Every failure is swallowed and gives null: a missing or unreadable file, or
                // invalid JSON. A JSON null literal also gives null.
                var settings = JsonSerializer.Deserialize<T>(File.ReadAllText(filePath), _serializerOptions);
                if (settings != null)
                    settings.FilePath = filePath;

                return settings;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Save()
        {
            var directory = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);

            // Serializing with GetType() rather than the static type makes a derived class write
            // its own properties as well.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(this, GetType(), _serializerOptions));
        }
    }
}

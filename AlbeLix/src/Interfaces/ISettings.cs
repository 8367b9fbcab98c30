/*
 * Declares the app settings: language, a numeric version, update and expiry flags, main window
 * placement, and a Save method.
 */
namespace AlbeLix.Interfaces
{
    public interface ISettings
    {
        string Language { get; set; }

        double Version { get; set; }

        bool IsAutomaticUpdateEnabled { get; set; }

        /// <summary>
        /// Nullable, so a window size or position may hold no value.
        /// </summary>
        double? MainWindowWidth { get; set; }
        double? MainWindowHeight { get; set; }
        double? MainWindowLeft { get; set; }
        double? MainWindowTop { get; set; }

        bool IsMainWindowMaximized { get; set; }

        bool IsExpired { get; set; }

        void Save();
    }
}

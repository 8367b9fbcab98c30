using AbLanguage;
using AlbeLix.Models;
using System.Windows;

namespace MinoDor.Model
{
    /// <summary>
    /// What every screen parameter carries: the application, its language, the price overrides and
    /// where the screen's window starts.
    /// </summary>
    public abstract class ScreenParameterBase
    {
        private int _windowStartupLocation;

        public AppInformation AppInformation { get; set; }

        public Language Language { get; set; }

        /// <summary>
        /// Overrides the price; 0 leaves the price to the pricing server.
        /// </summary>
        public double OverridePrice { get; set; }

        /// <summary>
        /// Overrides the website link of the buy button.
        /// </summary>
        public string OverrideWebsiteLink { get; set; }

        /// <summary>
        /// Where the screen's window starts. Kept as a number, so that a parameter loads where WPF
        /// does not run.
        /// </summary>
        public WindowStartupLocation WindowStartupLocation
        {
            get => (WindowStartupLocation)_windowStartupLocation;
            set => _windowStartupLocation = (int)value;
        }
    }
}

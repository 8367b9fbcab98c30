using System.Windows;

namespace AlbeLix.Helper
{
    /// <summary>
    /// Window sizing that WPF's own SizeToContent doesn't cover.
    /// </summary>
    public static class WindowHelper
    {
        /// <summary>
        /// Sizes a loaded window so that the content gets its desired size; keepCentered keeps the window's centre where it was.
        /// </summary>
        public static void ResizeToContent(Window window, FrameworkElement content, bool keepCentered)
        {
            content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            var centerX = window.Left + window.ActualWidth / 2;
            var centerY = window.Top + window.ActualHeight / 2;

            window.Width = content.DesiredSize.Width + (window.ActualWidth - content.ActualWidth);
            window.Height = content.DesiredSize.Height + (window.ActualHeight - content.ActualHeight);

            if (keepCentered)
            {
                window.Left = centerX - window.Width / 2;
                window.Top = centerY - window.Height / 2;
            }
        }
    }
}

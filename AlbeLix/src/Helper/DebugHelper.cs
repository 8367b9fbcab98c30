using System.ComponentModel;
using System.Windows;

namespace AlbeLix.Helper
{
    public static class DebugHelper
    {
        /// <summary>
        /// True while the view is shown by the XAML designer rather than by the running program.
        /// </summary>
        public static bool IsDesignTime()
        {
            return DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }
    }
}

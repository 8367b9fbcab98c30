using System.Windows;

namespace AlbeLix.Models
{
    /// <summary>
    /// One display of the system with the area that windows may use.
    /// </summary>
    public class Monitor
    {
        public bool IsPrimary { get; set; }

        public Rect WorkArea { get; set; }
    }
}

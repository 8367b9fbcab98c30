using AlbeLix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace AlbeLix.Helper
{
    /// <summary>
    /// The displays of the system and where a window fits on them.
    /// </summary>
    public static class MonitorHelper
    {
        public static List<Models.Monitor> GetAllMonitors()
        {
            return Screen.AllScreens
                         .Select(screen => new Models.Monitor
                         {
                             IsPrimary = screen.Primary,
                             WorkArea = new Rect(screen.WorkingArea.X, screen.WorkingArea.Y, screen.WorkingArea.Width, screen.WorkingArea.Height)
                         })
                         .ToList();
        }

        /// <summary>
        /// The monitor that holds the point, or null when it lies on none.
        /// </summary>
        public static Models.Monitor GetMonitorFromPoint(List<Models.Monitor> monitors, double x, double y)
        {
            return monitors.FirstOrDefault(monitor => monitor.WorkArea.Contains(new System.Windows.Point(x, y)));
        }

        public static bool IsRectangleCompletelyInMonitor(Models.Monitor monitor, Rect rectangle)
        {
            return monitor.WorkArea.Contains(rectangle);
        }

        /// <summary>
        /// A rectangle of the given size, shrunk to the work area where it is larger, centred on the monitor.
        /// </summary>
        public static Rect? GetCenteredAppRectInMonitor(Models.Monitor monitor, double width, double height)
        {
            if (monitor == null)
                return null;

            var area = monitor.WorkArea;
            width = Math.Min(width, area.Width);
            height = Math.Min(height, area.Height);

            return new Rect(area.Left + (area.Width - width) / 2, area.Top + (area.Height - height) / 2, width, height);
        }
    }
}

// Stand-in for the maker's AbTelemetry library (not available). There is no telemetry service: the events
// wait in a local queue in memory, and sending them writes them to the log and empties the queue.
using AbLog.Commons.Interfaces;
using AlbeLix.Models;
using System.Collections.Generic;
using System.Globalization;

namespace AbTelemetry
{
    public static class AbTelemetryFacade
    {
        private static readonly object _sync = new object();
        private static readonly List<string> _queue = new List<string>();
        private static AppInformation _appInformation;
        private static CultureInfo _culture;
        private static IAbLog _logger;

        public static void Compose(AppInformation appInformation, CultureInfo culture, IAbLog logger)
        {
            lock (_sync)
            {
                _appInformation = appInformation;
                _culture = culture;
                _logger = logger;
            }
        }

        /// <summary>
        /// Queues the event; the label may be a bool or a string.
        /// </summary>
        public static void AddLocalEventTelemetry(string category, string action, object label = null)
        {
            lock (_sync)
                _queue.Add(label == null ? $"{category}/{action}" : $"{category}/{action}/{label}");
        }

        /// <summary>
        /// Sends the event at once when composed, else queues it.
        /// </summary>
        public static void SendOrAddEventTelemetry(string category, string action)
        {
            lock (_sync)
            {
                if (_logger == null)
                    _queue.Add($"{category}/{action}");
                else
                    Send($"{category}/{action}");
            }
        }

        public static int GetTelemetryEntryCount()
        {
            lock (_sync)
                return _queue.Count;
        }

        /// <summary>
        /// Sends the queued events and empties the queue; without a logger they stay queued.
        /// </summary>
        public static void SendLocalTelemetry()
        {
            lock (_sync)
            {
                if (_logger == null)
                    return;

                foreach (var entry in _queue)
                    Send(entry);
                _queue.Clear();
            }
        }

        private static void Send(string entry)
        {
            _logger.Info($"Telemetry {_appInformation?.AppName} {_appInformation?.Version.ToString(CultureInfo.InvariantCulture)} ({_culture?.Name}): {entry}");
        }
    }
}

// Stand-in for the maker's AbLog library (not available). It writes each entry at or above its level,
// with time and level, to "<AppName>.log" in the application's local data folder, and keeps the recent
// entries in memory for the bug report.
using AbLog.Commons.Enumerations;
using AbLog.Commons.Interfaces;
using AlbeLix.Helper;
using AlbeLix.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace AbLog
{
    public class Log : IAbLog
    {
        private const int BufferSize = 500;

        private readonly object _sync = new object();
        private readonly AbLogLevel _logLevel;
        private readonly string _filePath;
        private readonly Queue<string> _buffer = new Queue<string>();
        private readonly List<string> _unwritten = new List<string>();
        private StreamWriter _writer;
        private bool _unlocked;
        private bool _shutDown;

        /// <summary>
        /// Opens the log file and keeps it locked until Unlock.
        /// </summary>
        public Log(AppInformation appInformation, string coreVersion, AbLogLevel logLevel)
        {
            _logLevel = logLevel;

            var folder = ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation);
            Directory.CreateDirectory(folder);
            _filePath = Path.Combine(folder, appInformation.AppName + ".log");

            Lock();
            Write(AbLogLevel.Info, $"{appInformation.Title} {appInformation.Version.ToString(CultureInfo.InvariantCulture)}, core {coreVersion}", null);
        }

        public bool IsUnlocked
        {
            get
            {
                lock (_sync)
                    return _unlocked;
            }
        }

        public void Debug(string message) => Write(AbLogLevel.Debug, message, null);

        public void Info(string message) => Write(AbLogLevel.Info, message, null);

        public void Info(string message, Exception exception) => Write(AbLogLevel.Info, message, exception);

        public void Warn(string message) => Write(AbLogLevel.Warn, message, null);

        public void Warn(string message, Exception exception) => Write(AbLogLevel.Warn, message, exception);

        public void Error(string message) => Write(AbLogLevel.Error, message, null);

        public void Error(Exception exception) => Write(AbLogLevel.Error, exception?.Message, exception);

        public void Error(string message, Exception exception) => Write(AbLogLevel.Error, message, exception);

        public void Fatal(string message, Exception exception) => Write(AbLogLevel.Fatal, message, exception);

        public IEnumerable<string> FetchBufferedLogItems()
        {
            lock (_sync)
                return _buffer.ToList();
        }

        /// <summary>
        /// Forces the written entries from the system's buffers onto the disk.
        /// </summary>
        public Task Flush()
        {
            return Task.Run(() =>
            {
                lock (_sync)
                    (_writer?.BaseStream as FileStream)?.Flush(true);
            });
        }

        /// <summary>
        /// Opens the log file again; the entries made while it was unlocked are written first.
        /// </summary>
        public void Lock()
        {
            lock (_sync)
            {
                if (_shutDown || _writer != null)
                    return;

                _writer = new StreamWriter(new FileStream(_filePath, FileMode.Append, FileAccess.Write, FileShare.Read)) { AutoFlush = true };
                _unlocked = false;
                foreach (var entry in _unwritten)
                    _writer.WriteLine(entry);
                _unwritten.Clear();
            }
        }

        /// <summary>
        /// Closes the log file so that others may copy it; entries are held back until Lock.
        /// </summary>
        public void Unlock()
        {
            lock (_sync)
            {
                _writer?.Dispose();
                _writer = null;
                _unlocked = true;
            }
        }

        /// <summary>
        /// Writes what is held back and closes the log file; later entries stay in memory only.
        /// </summary>
        public void Shutdown()
        {
            lock (_sync)
            {
                Lock();
                _writer?.Dispose();
                _writer = null;
                _shutDown = true;
            }
        }

        private void Write(AbLogLevel level, string message, Exception exception)
        {
            if (level < _logLevel)
                return;

            var entry = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}";
            if (exception != null)
                entry += Environment.NewLine + exception;

            lock (_sync)
            {
                _buffer.Enqueue(entry);
                if (_buffer.Count > BufferSize)
                    _buffer.Dequeue();

                if (_writer != null)
                    _writer.WriteLine(entry);
                else if (!_shutDown)
                    _unwritten.Add(entry);
            }
        }
    }
}

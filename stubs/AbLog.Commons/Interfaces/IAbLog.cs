// Stand-in for the maker's AbLog.Commons library (not available): the logger contract that every part uses.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AbLog.Commons.Interfaces
{
    public interface IAbLog
    {
        /// <summary>
        /// False while the log files are locked by the logger, true once Unlock released them.
        /// </summary>
        bool IsUnlocked { get; }

        void Debug(string message);

        void Info(string message);
        void Info(string message, Exception exception);

        void Warn(string message);
        void Warn(string message, Exception exception);

        void Error(string message);
        void Error(Exception exception);
        void Error(string message, Exception exception);

        void Fatal(string message, Exception exception);

        /// <summary>
        /// Returns the most recent entries kept in memory, oldest first.
        /// </summary>
        IEnumerable<string> FetchBufferedLogItems();

        Task Flush();

        void Lock();
        void Unlock();

        void Shutdown();
    }
}

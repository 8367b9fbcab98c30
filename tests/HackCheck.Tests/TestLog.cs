/*
 * Implements IAbLog with no effect: every write method returns at once, it reports itself
 * unlocked, it buffers nothing, and flushing completes immediately.
 */
using AbLog.Commons.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace HackCheck.Tests
{
    /// <summary>
    /// A logger for the code under test that drops what it is given.
    /// </summary>
    public sealed class TestLog : IAbLog
    {
        /// <summary>
        /// It always reports true, and Lock and Unlock don't change that.
        /// </summary>
        public bool IsUnlocked => true;

        public void Debug(string message) { }

        public void Info(string message) { }
        public void Info(string message, Exception exception) { }

        public void Warn(string message) { }
        public void Warn(string message, Exception exception) { }

        public void Error(string message) { }
        public void Error(Exception exception) { }
        public void Error(string message, Exception exception) { }

        public void Fatal(string message, Exception exception) { }

        /// <summary>
        /// It never keeps entries, so callers always get an empty sequence.
        /// </summary>
        public IEnumerable<string> FetchBufferedLogItems() => Enumerable.Empty<string>();

        /// <summary>
        /// It returns an already completed task, so awaiting callers carry on at once.
        /// </summary>
        public Task Flush() => Task.CompletedTask;

        public void Lock() { }
        public void Unlock() { }

        public void Shutdown() { }
    }
}

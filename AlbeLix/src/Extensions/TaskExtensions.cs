using AbLog.Commons.Interfaces;
using System.Threading.Tasks;

namespace AlbeLix.Extensions.System.Threading.Tasks
{
    /// <summary>
    /// Writes the exception of a faulted task to the log, so that fire-and-forget tasks don't fail unseen.
    /// </summary>
    public static class TaskExtensions
    {
        public static Task LogExceptions(this Task task, IAbLog log)
        {
            task.ContinueWith(t => log?.Error("Unhandled exception in task", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            return task;
        }

        /// <summary>
        /// Returns the same task, so that its result can still be read.
        /// </summary>
        public static Task<T> LogExceptions<T>(this Task<T> task, IAbLog log)
        {
            task.ContinueWith(t => log?.Error("Unhandled exception in task", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            return task;
        }
    }
}

using AbLog.Commons.Interfaces;
using System;
using System.Threading.Tasks;

namespace AlbeLix.Helper
{
    public static class TaskHelper
    {
        /// <summary>
        /// Starts the method in the background without waiting; its errors go to the log.
        /// </summary>
        public static void RunAsyncMethodAndLogErrors(Func<Task> method, IAbLog log)
        {
            Task.Run(method).ContinueWith(t => log?.Error("Background task failed", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}

// Stand-in for the maker's AbBugReporter library (not available): hands the application's unhandled
// exceptions (dispatcher, app domain, unobserved tasks) to a handler.
using System;
using System.Threading.Tasks;
using System.Windows;

namespace AbBugReporter
{
    public static class AbBugReporterDefault
    {
        /// <summary>
        /// Dispatcher exceptions and unobserved task exceptions are marked handled, so the application keeps running.
        /// </summary>
        public static void SetupExceptionHandling(Application application, IExceptionHandler handler)
        {
            application.DispatcherUnhandledException += (sender, e) =>
            {
                e.Handled = true;
                handler.HandleException(e.Exception);
            };
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => handler.HandleException(e.ExceptionObject as Exception);
            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                e.SetObserved();
                handler.HandleException(e.Exception);
            };
        }

        public static IExceptionHandler GetDefaultExceptionHandler(Action<Exception> handleException)
        {
            return new DefaultExceptionHandler(handleException);
        }

        private class DefaultExceptionHandler : IExceptionHandler
        {
            private readonly Action<Exception> _handleException;

            public DefaultExceptionHandler(Action<Exception> handleException)
            {
                _handleException = handleException;
            }

            public void HandleException(Exception exception) => _handleException(exception);
        }
    }
}

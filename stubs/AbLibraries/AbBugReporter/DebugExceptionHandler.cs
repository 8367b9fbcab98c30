// Stand-in for the maker's AbBugReporter library (not available): the handler for debugging, which writes
// the exception to the debug output and stops in the debugger when one is attached.
using System;
using System.Diagnostics;

namespace AbBugReporter
{
    public class DebugExceptionHandler : IExceptionHandler
    {
        public void HandleException(Exception exception)
        {
            Debug.WriteLine($"UNHANDLED EXCEPTION: {exception}");
            if (Debugger.IsAttached)
                Debugger.Break();
        }
    }
}

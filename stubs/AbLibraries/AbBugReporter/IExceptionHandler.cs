// Stand-in for the maker's AbBugReporter library (not available): what receives the unhandled exceptions.
using System;

namespace AbBugReporter
{
    public interface IExceptionHandler
    {
        void HandleException(Exception exception);
    }
}

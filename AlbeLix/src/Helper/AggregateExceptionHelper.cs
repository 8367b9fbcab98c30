using System;
using System.Collections.Generic;

namespace AlbeLix.Helper
{
    public static class AggregateExceptionHelper
    {
        /// <summary>
        /// The exceptions inside an AggregateException, nested aggregates flattened.
        /// </summary>
        public static IEnumerable<Exception> GetInnerExceptions(AggregateException exception)
        {
            return exception.Flatten().InnerExceptions;
        }
    }
}

using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Utils
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The message of the exception, then of each inner exception in turn; the inner exceptions
        /// of an AggregateException are all followed.
        /// </summary>
        public static IEnumerable<string> EnumerateMessagesRecursively(this Exception exception)
        {
            if (exception == null)
            {
                yield break;
            }

            yield return exception.Message;

            var inner = exception is AggregateException aggregate
                ? aggregate.InnerExceptions
                : (IEnumerable<Exception>)new[] { exception.InnerException };

            foreach (var innerException in inner)
            {
                foreach (var message in innerException.EnumerateMessagesRecursively())
                {
                    yield return message;
                }
            }
        }
    }
}

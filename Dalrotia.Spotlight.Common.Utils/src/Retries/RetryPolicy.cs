/*
 * Runs a function up to a fixed number of attempts and asks the registered exception handlers
 * after each failure whether to try again. Handlers are consulted in registration order, and the
 * first one whose exception type matches and returns something other than Unset decides; only
 * Retry continues. The optional delay awaiter is waited on after every failure and reset after
 * every attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Timer;

namespace Dalrotia.Spotlight.Common.Utils.Retries
{
    public class RetryPolicy : IRetryPolicy
    {
        public static string CreateRetryFailedExceptionMessage(int maxAttemptsCount)
        {
            return $"Could not perform operation within {maxAttemptsCount} attempts.";
        }

        private readonly List<AttemptAwareExceptionHandler<Exception>> _handlers = new List<AttemptAwareExceptionHandler<Exception>>();
        private readonly int _maxAttemptsCount;
        private IDelayAwaiter _delayAwaiter;

        public RetryPolicy(int maxAttemptsCount)
        {
            if (maxAttemptsCount <= 0)
            {
                throw new ArgumentException("Invalid number of max attempts: positive number expected.", nameof(maxAttemptsCount));
            }

            _maxAttemptsCount = maxAttemptsCount;
        }

        public IRetryPolicy Handle<TException>(Func<TException, ExceptionHandlingOutcome> handler)
            where TException : Exception
        {
            // Exceptions of other types yield Unset, which passes the decision on to the next
            // handler.
            _handlers.Add((ex, _, __) => ex is TException typedEx ? handler(typedEx) : ExceptionHandlingOutcome.Unset);
            return this;
        }

        public IRetryPolicy Handle<TException>(AttemptAwareExceptionHandler<TException> handler)
            where TException : Exception
        {
            _handlers.Add((ex, currentAttempt, maxAttempts)
                => ex is TException typedEx
                    ? handler(typedEx, currentAttempt, maxAttempts)
                    : ExceptionHandlingOutcome.Unset);

            return this;
        }

        public IRetryPolicy WithDelay(IDelayAwaiter delayAwaiter)
        {
            _delayAwaiter = delayAwaiter;
            return this;
        }

        public Maybe<T> Run<T>(Func<T> func)
        {
            // Example: with 3 attempts and handlers that always return Retry, three failures end
            // in InvalidOperationException with "Could not perform operation within 3 attempts."
            for (var attempt = 0; attempt < _maxAttemptsCount; attempt++)
            {
                try
                {
                    return func();
                }
                catch (Exception ex)
                {
                    // Blocks on the delay before the handlers run, including after the last
                    // attempt.
                    _delayAwaiter?.DelayAsync().Wait();

                    // Handlers receive a 1-based attempt number. Select is lazy, so handlers after
                    // the deciding one are not called, and no match yields
                    // default(ExceptionHandlingOutcome).
                    var outcome = _handlers.Select(handler => handler(ex, attempt + 1, _maxAttemptsCount)).FirstOrDefault(res => res != ExceptionHandlingOutcome.Unset);

                    if (outcome != ExceptionHandlingOutcome.Retry || attempt >= _maxAttemptsCount)
                    {
                        return Maybe.None;
                    }
                }
                finally
                {
                    // Also runs after a successful attempt, so the awaiter starts fresh for every
                    // attempt.
                    _delayAwaiter?.Reset();
                }
            }

            throw new InvalidOperationException(CreateRetryFailedExceptionMessage(_maxAttemptsCount));
        }
    }
}

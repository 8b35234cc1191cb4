/*
 * Fluent retry contract: Handle registers per-exception handlers, WithDelay sets the waiting
 * between attempts, and Run executes a function and wraps its result in Maybe. Each configuring
 * call returns the policy, so calls chain before Run.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Timer;

namespace Dalrotia.Spotlight.Common.Utils.Retries
{
    /// <summary>
    /// Receives the current attempt and the maximum, so a handler can, for example, choose Fail on
    /// the last attempt instead of Retry.
    /// </summary>
    public delegate ExceptionHandlingOutcome AttemptAwareExceptionHandler<TException>(
        TException exception,
        int currentAttempt,
        int maxAttempts
    ) where TException : Exception;

    public interface IRetryPolicy
    {
        IRetryPolicy Handle<TException>(
            Func<TException, ExceptionHandlingOutcome> handler
        ) where TException : Exception;
        
        IRetryPolicy Handle<TException>(
            AttemptAwareExceptionHandler<TException> handler
        ) where TException : Exception;

        IRetryPolicy WithDelay(IDelayAwaiter delayAwaiter);
        
        Maybe<T> Run<T>(Func<T> func);
    }
    
    // Describes the strategy of retrying in case of an exception thrown by the action
    public enum ExceptionHandlingOutcome
    {
        /// <summary>
        /// Unset is 0, the default of an uninitialised value; RetryImmediately equals Retry (1) and
        /// Propagate equals Fail (2), so each alias cannot be told apart from its target at
        /// runtime.
        /// </summary>
        Unset = 0,
        Retry,
        Fail,
        RetryImmediately = Retry,
        Propagate = Fail
    }
}

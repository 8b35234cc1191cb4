namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    using System;
    using System.IO;
    using System.Threading.Tasks;

    using Dalrotia.Functional;

    using Dalrotia.Spotlight.Common.Interface.Extensions;

    using Serilog;

    /// <summary>
    /// Default error handler for <see cref="PipeTextStreamClient"/>.
    /// </summary>
    public class PipeOperationPolicy
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="PipeOperationPolicy"/> class.
        /// </summary>
        /// <param name="logger">Logger used to report handled exceptions.</param>
        public PipeOperationPolicy(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Performs the given action while handling known exceptions and logs them.
        /// </summary>
        /// <param name="operation">Action to be executed.</param>
        /// <param name="operationName">Name of the operation or method.</param>
        /// <param name="details">Details about the whole operation that is logged with the exception.</param>
        /// <returns>True if <paramref name="operation"/> completed successfully.</returns>
        public async Task<bool> TryAsync(
            Func<Task> operation,
            string operationName,
            string details = null)
        {
            // Only a completed operation yields true. Any handled exception arrives as None, which
            // maps to false.
            var result = await TryAsync(
                async () =>
                {
                    await operation();
                    return true;
                },
                operationName,
                details);
            return result.ValueOr(false);
        }

        /// <summary>
        /// Performs the given function while handling known exceptions and logs them.
        /// </summary>
        /// <param name="operation">The <see cref="Func{Task}" /> or lambda expression to execute.</param>
        /// <param name="operationName">Name of the operation or method.</param>
        /// <param name="details">Details about the whole operation that is logged with the exception.</param>
        /// <returns>The result of the operation, wrapped in a <see cref="Maybe{T}.Some" /> if completed successfully.</returns>
        public async Task<Maybe<T>> TryAsync<T>(
            Func<Task<T>> operation,
            string operationName,
            string details = null)
        {
            try
            {
                // Exceptions thrown synchronously by the operation delegate are caught here as
                // well as those from the awaited task.
                return await   operation();
            }
            catch (Exception exception)
            {
                HandleException(exception, operationName, details);
                return Maybe<T>.None;
            }
        }

        private void HandleException(Exception exception, string operationName, string details)
        {
            switch (exception)
            {
                // Disposed streams, I/O errors and cancellation are expected during shutdown or
                // disconnects, so they log as warnings without the stack trace. Every other
                // exception logs as an error with the exception.
                case ObjectDisposedException _:
                    _logger.Warning("{Operation} was cancelled: the stream is disposed. {Details}", operationName, details);
                    break;
                case IOException _:
                    _logger.Warning("{Operation} was cancelled: the stream is in invalid state. {Details}", operationName, details);
                    break;
                case OperationCanceledException _:
                    _logger.Warning("{Operation} was cancelled. {Details}", operationName, details);
                    break;
                case AggregateException aggregateException:
                    // Flatten unwraps nested aggregates, so each inner exception is classified and
                    // logged once by the cases above.
                    aggregateException.Flatten().InnerExceptions.ForEach(ex => HandleException(ex, operationName, details));
                    break;
                case null:
                    break;
                default:
                    _logger.Error(exception, "Error performing {Operation}. {Details}", operationName, details);
                    break;
            }
        }
    }
}

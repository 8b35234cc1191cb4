/*
 * Runs web-socket operations and turns any exception into an empty result after logging it at a
 * level chosen by its type. Cancellation and disposal are logged at Debug; invalid-operation, I/O
 * and web-socket errors at Warning; anything else at Error. The non-generic overload reports
 * success as true and failure as false.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications
{
    public class WebSocketOperationPolicy
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<WebSocketOperationPolicy>();

        public async Task<bool> TryAsync(Func<Task> operation, string operationName)
        {
            // The void operation is wrapped to return true, so a caught exception yields None and
            // ValueOr turns it into false.
            return (await TryAsync(async () =>
            {
                await operation();
                return true;
            }, operationName))
                .ValueOr(false);
        }

        public async Task<Maybe<T>> TryAsync<T>(Func<Task<T>> operation, string operationName)
        {
            try
            {
                return await operation();
            }
            catch (Exception e)
            {
                HandleException(e, operationName);
                return Maybe.None;
            }
        }

        private void HandleException(Exception exception, string operationName)
        {
            switch (exception)
            {
                case OperationCanceledException _:
                    _logger.Debug("{Operation} is canceled", operationName);
                    break;

                case ObjectDisposedException e:
                    _logger.Debug(e, "Unable to perform {Operation}. The connection is already disposed.", operationName);
                    break;

                case InvalidOperationException e:
                    _logger.Warning(e, "Unable to perform {Operation}. Possibly the connection was closed.", operationName);
                    break;

                case IOException e:
                    _logger.Warning(e, "Unable to perform {Operation}. Possibly the connection was closed.", operationName);
                    break;

                // A web-socket exception that has an inner exception is logged according to the
                // inner exception's type. For example, an inner IOException is logged at Warning
                // as a possibly closed connection.
                case WebSocketException e:
                    if (e.InnerException != null)
                    {
                        HandleException(e.InnerException, operationName);
                    }
                    else
                    {
                        _logger.Warning(e, "Error in {Operation}", operationName);
                    }

                    break;

                case Exception e:
                    _logger.Error(e, "Error in {Operation}", operationName);
                    break;

                default:
                    throw new ArgumentException("Invalid exception type", nameof(exception));
            }
        }
    }
}

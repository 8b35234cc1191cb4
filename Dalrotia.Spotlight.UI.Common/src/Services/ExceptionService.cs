using System;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    /// <summary>
    /// Where the UI hands exceptions it cannot recover from: each is logged and passed to the
    /// OnException listeners; HandleExceptionAndExit then ends the process with the given code.
    /// </summary>
    [ExportEx(typeof(IExceptionService))]
    public class ExceptionService : IExceptionService
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ExceptionService>();

        public event ExceptionHandler OnException;

        public void HandleException(Exception exception)
        {
            _logger.Error(exception, "Unhandled exception");
            OnException?.Invoke(exception);
        }

        public void HandleExceptionAndExit(Exception exception, int exitCode)
        {
            HandleException(exception);
            _logger.Fatal("Exiting with code {ExitCode}", exitCode);
            Environment.Exit(exitCode);
        }
    }
}

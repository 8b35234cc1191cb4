/*
 * Fluent builder for commands that call the external antivirus through the ACP client. Callers set
 * a log message, pick a UI or scan request factory and a success status code, then call Build,
 * which copies these settings into a new DelegateCommand. Executing that command creates the
 * request, logs the message and posts it. A response with any other status code is logged as
 * warnings, and no other outcome is reported.
 */
using System.Net;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Acp;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Prism.Commands;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles.Commands
{
    internal sealed class OpenExternalAvCommandBuilder : IOpenExternalAvCommandBuilder
    {
        private readonly IAcpClient _client;

        /// <summary>
        /// Mutable settings shared by all With calls on one instance. Build reads them as they
        /// stand, so later calls do not alter commands already built.
        /// </summary>
        private string _logMessage;
        private HttpStatusCode _successCode;
        private IExternalAvRequestFactory _requestFactory;

        public OpenExternalAvCommandBuilder(IAcpClient client)
        {
            _client = client;
        }

        /// <summary>
        /// WithUiRequestFactory and WithScanRequestFactory overwrite the same field, so whichever
        /// is called last decides the request.
        /// </summary>
        public IOpenExternalAvCommandBuilder WithUiRequestFactory(string parameter)
        {
            _requestFactory = new ExternalUiAvRequestFactory(parameter);
            return this;
        }

        public IOpenExternalAvCommandBuilder WithScanRequestFactory()
        {
            _requestFactory = new ExternalAvScanRequestFactory();
            return this;
        }

        public IOpenExternalAvCommandBuilder WithLogMessage(string logMessage)
        {
            _logMessage = logMessage;
            return this;
        }

        public IOpenExternalAvCommandBuilder WithSuccessOn(HttpStatusCode successCode)
        {
            _successCode = successCode;
            return this;
        }

        /// <summary>
        /// One of the request factory methods must be called first; otherwise the command holds a
        /// null factory and throws when executed. Without WithSuccessOn the code stays at the
        /// default value 0, so every response is logged as a warning.
        /// </summary>
        public ICommand Build()
        {
            return new ExternalAvCommand(_client, _logMessage, _requestFactory, _successCode);
        }

        private sealed class ExternalAvCommand : DelegateCommand
        {
            private static readonly ILogger Logger = LoggerFactory.GetLogger<ExternalAvCommand>(Component.Antivirus);

            public ExternalAvCommand(IAcpClient acpClient, string logMessage, IExternalAvRequestFactory requestFactory, HttpStatusCode successCode)
                : base(() =>
                       {
                           // A new request is created on each execution, so values such as the
                           // user SID are read at that moment.
                           var request = requestFactory.Create();

                           Logger.Information("{LogMessage}", logMessage);

                           // A matching status code produces no log entry; a mismatch logs both
                           // the code and the response body.
                           acpClient.Post(request, response =>
                                                   {
                                                       if (response.HttpStatusCode != successCode)
                                                       {
                                                           Logger.Warning("ACP Response code: {HttpStatusCode}", response.HttpStatusCode);
                                                           Logger.Warning("ACP Response body: {Body}", response.Body);
                                                       }
                                                   });
                       })
            {
            }
        }
    }
}

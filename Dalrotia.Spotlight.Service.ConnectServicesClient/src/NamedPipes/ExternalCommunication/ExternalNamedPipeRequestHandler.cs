/*
 * Answers open-web-resource requests from the external pipe with a JSON status string. A request
 * is deserialized and validated, and its section picks which URL the resolver builds. That URL is
 * then opened in the default browser of the active user session. Invalid requests get an empty
 * object, a request that takes over 30 seconds gets the timeout answer, and exceptions get the
 * error answer.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.ExternalCommunication
{
    using System;
    using System.Threading.Tasks;
    using DataContract;
    using DryIocAttributes;
    using Functional;
    using Serilog;
    using Spotlight.Common.Utils;
    using Spotlight.Common.Utils.Logging;
    using Spotlight.Common.Utils.Serialization;

    [ExportEx(typeof(IExternalNamedPipeRequestHandler))]
    public class ExternalNamedPipeRequestHandler : IExternalNamedPipeRequestHandler
    {
        private const string CommandName = "SVC.EXTERNAL.OPENWEBRESOURCE";
        private const string ErrorResponse = "{\"r\":\"SVC.EXTERNAL.OPENWEBRESOURCE.ERROR\"}";
        private const string TimeoutResponse = "{\"r\":\"SVC.EXTERNAL.OPENWEBRESOURCE.TIMEOUT\"}";
        private const string SuccessResponse = "{\"c\":\"SVC.EXTERNAL.OPENWEBRESOURCE.SUCCESS\", \"r\":\"SVC.EXTERNAL.OPENWEBRESOURCE.SUCCESS\"}";
        private const string EmptyResponse = "{}";
        private const string LoginSection = "login";
        private const string DashboardSection = "dashboard";
        private const string UpgradeSection = "upgrade";
        private const string RenewSection = "renew";

        private readonly ILogger _logger = LoggerFactory.GetLogger<ExternalNamedPipeRequestHandler>();
        private readonly IJsonConverter _jsonConverter;
        private readonly IDefaultBrowserLauncher _browserLauncher;
        private readonly IImpersonate _impersonate;
        private readonly IOpenWebResourceUrlResolver _openWebResourceUrlResolver;

        public ExternalNamedPipeRequestHandler(
            IJsonConverter jsonConverter,
            IDefaultBrowserLauncher browserLauncher,
            IOpenWebResourceUrlResolver openWebResourceUrlResolver,
            IImpersonate impersonate)
        {
            _jsonConverter = jsonConverter;
            _browserLauncher = browserLauncher;
            _impersonate = impersonate;
            _openWebResourceUrlResolver = openWebResourceUrlResolver;
        }

        public async Task<string> HandleRequestAsync (string request)
        {
            try
            {
                // Validation never throws: bad JSON or a failed check becomes an empty Maybe, and
                // the reply is "{}".
                var validatedRequest = ValidateRequest(request);
                if(!validatedRequest.TryGetValue(out var payload))
                {
                    return EmptyResponse;
                }

                var openingRequestTask = ProcessMessage(payload);
                // The 30-second limit covers URL resolution and browser launch together; the
                // resulting flag picks the success or the timeout reply.
                var completedInTime = await openingRequestTask.OrTimeout(TimeSpan.FromSeconds(30));

                return completedInTime ? SuccessResponse : TimeoutResponse;
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Error handling open web resource request '{Request}'", request);
                return ErrorResponse;
            }
        }

        private Maybe<OpenWebResourcePayload> ValidateRequest(string request)
        {
            try
            {
                var message = _jsonConverter.Deserialize<OpenWebResourceMessage>(request);
                // Command must match exactly, section must be non-empty, and a service id is
                // required unless the section is login. For example, section "dashboard" with no
                // serviceId is rejected, while section "login" with no serviceId passes.
                var isMessageValid = message?.Command == CommandName &&
                                     !string.IsNullOrEmpty(message.Payload?.Section) &&
                                     !(message.Payload.Section != LoginSection &&
                                       string.IsNullOrEmpty(message.Payload?.ServiceId));
                if (!isMessageValid)
                {
                    return Maybe.None;
                }

                return message.Payload;
            }
            catch(Exception e)
            {
                _logger.Warning(e, "Error validating open web resource request '{Request}'", request);
                return Maybe.None;
            }
        }

        private async Task ProcessMessage(OpenWebResourcePayload payload)
        {
            // ValueOrThrow turns an empty URL from the resolver into an exception, which fails
            // this task.
            var uri = (await GetUri(payload.Section, payload.ServiceId)).ValueOrThrow("Url is empty");

            // When no active session id is available, the browser is not opened, yet the task
            // still completes normally.
            _impersonate.GetActiveSessionId()
                .MatchSome(activeSessionId => _browserLauncher.Open(uri, activeSessionId));
        }

        private async Task<Maybe<Uri>> GetUri(string section, string serviceId)
        {
            // Only login ignores the service id, and dashboard has its own URL. Upgrade, renew and
            // any unrecognised section all resolve to the payment URL, so section "foo" with
            // service id "x" gets the payment URL for "x".
            switch (section)
            {
                case LoginSection:
                    return await _openWebResourceUrlResolver.ResolveLoginUrlAsync();
                case DashboardSection:
                    return await _openWebResourceUrlResolver.ResolveDashboardUrlAsync(serviceId);
                case UpgradeSection:
                case RenewSection:
                default:
                    return await _openWebResourceUrlResolver.ResolvePaymentUrlAsync(serviceId);
            }
        }
    }
}

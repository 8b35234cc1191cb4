/*
 * Answers UI launch requests by opening a known UI page through the launcher or, for any other
 * type, forwarding the request as a perform-operation message. The type is lower-cased before
 * matching, so "MainUI" and "mainui" both open the main UI. Each request with a non-empty type
 * ends with one telemetry call carrying the original type and the outcome, and the reply is a
 * result-only message. A null or empty type returns false without telemetry.
 */
using System;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Utils;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class UiLaunchRequestMessageHandler : IMessageHandler
    {
        private readonly IUiLauncher _launcher;
        private readonly INcpTelemetryForwarder _ncpTelemetry;
        private readonly IPerformOperationMessageHandler _performOperation;
        private readonly ILogger _logger = LoggerFactory.GetLogger<UiLaunchRequestMessageHandler>();

        public UiLaunchRequestMessageHandler(IUiLauncher launcher,
                                             INcpTelemetryForwarder ncpTelemetry,
                                             IPerformOperationMessageHandler performOperation)
        {
            _launcher = launcher;
            _ncpTelemetry = ncpTelemetry;
            _performOperation = performOperation;
        }

        public bool CanHandle(MessageBase message)
        {
            // Both the id and the runtime type are checked, so the cast in Handle holds for any
            // message that passed this test.
            return message.Id == UILaunchRequest.MessageId &&
                   message is UILaunchRequest;
        }

        public MessageBase Handle(MessageBase message)
        {
            var request = (UILaunchRequest) message;

            _logger.Debug("Handling UI launch request {@UILaunchRequest}", request);

            if (string.IsNullOrEmpty(request.Type))
            {
                _logger.Warning("UI Launch type is empty");
                return new MessageBase<Nil> { Result = false };
            }

            var uiLaunchType = request.Type.ToLowerInvariant();

            _logger.Debug("Handling UI Launch {Type}", uiLaunchType);

            // Direct launcher calls are treated as successful; only the forwarded path can turn
            // the result false.
            var result = true;
            switch (uiLaunchType)
            {
                case "product.ui.main":
                case @"mainui":
                    _launcher.StartMainUi();
                    break;

                case "product.ui.register":
                case "register":
                    _launcher.StartUserRegistrationFlow();
                    break;
                case "product.ui.vpn":
                    _launcher.ShowVpnPage();
                    break;
                case "product.ui.store":
                    _launcher.ShowAppStorePage();
                    break;
                default:
                    result = ForwardToPerformOperation(request);
                    break;
            }

            // Telemetry receives the request's type as sent, not the lower-cased or adapted name.
            _ncpTelemetry.Send(request.NcpMessageId, request.Type, result, request.DisplayContext);

            return new MessageBase<Nil> { Result = result };
        }

        private bool ForwardToPerformOperation(UILaunchRequest request)
        {
            // The request's id, display context and parameters are carried over unchanged; only
            // the type is adapted into an operation name.
            var msg = new PerformOperation
            {
                OperationName = AdaptOperationName(request.Type),
                NcpMessageId = request.NcpMessageId,
                DisplayContext = request.DisplayContext,
                Parameters = request.Parameters
            };

            var response = _performOperation.Handle(msg);

            // A missing response counts as failure, as does any result other than true.
            return response?.Result == true;
        }

        private static string AdaptOperationName(string operationName)
        {
            operationName = operationName.ToLowerInvariant();

            // Only the type "smartscan", in any case, is renamed to "smartscan.ui.runscan"; every
            // other type passes through lower-cased.
            if (operationName.Equals("smartscan",
                                     StringComparison.OrdinalIgnoreCase)) return "smartscan.ui.runscan";

            return operationName;
        }
    }
}

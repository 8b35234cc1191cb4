/*
 * Routes a PerformOperation message to the first injected operation handler that accepts it, and
 * wraps that handler's boolean outcome in a reply with no payload. The injected handlers are
 * copied into an array once, at construction. Each call searches that array in order, and the
 * first match wins. Telemetry is sent only after a handler has been found, and before that handler
 * runs. An operation that no handler accepts is logged as a warning and answered with Result
 * false. A message with the wrong Id throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    /// <summary>
    /// Registered under both IMessageHandler and IPerformOperationMessageHandler, and
    /// AppendNotKeyed adds it next to the other exports of those interfaces instead of replacing
    /// them.
    /// </summary>
    [ExportEx(typeof(IMessageHandler), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(IPerformOperationMessageHandler), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class PerformOperationMessageHandler : IPerformOperationMessageHandler
    {
        private readonly INcpTelemetryForwarder _ncpTelemetry;
        private readonly ILogger _logger = LoggerFactory.GetLogger<PerformOperationMessageHandler>(Component.ServiceApplicationAll);
        private readonly IPerformOperationHandler[] _internalHandlers;

        public PerformOperationMessageHandler(IEnumerable<IPerformOperationHandler> internalHandlers,
            INcpTelemetryForwarder ncpTelemetry)
        {
            _ncpTelemetry = ncpTelemetry;
            // ToArray takes one snapshot, so every Handle call searches the same fixed list in the
            // same order.
            _internalHandlers = internalHandlers.ToArray();
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == PerformOperation.MessageId;
        }

        public MessageBase Handle(MessageBase message)
        {
            // The cast below is valid only for PerformOperation messages, so direct callers that
            // skip CanHandle get an ArgumentException instead of an InvalidCastException.
            if (!CanHandle(message))
            {
                throw new ArgumentException($"Unexpected message Id: {message.Id}", nameof(message));
            }

            var performOperation = (PerformOperation)message;
            
            // When two handlers both accept an operation, the one that comes earlier in the
            // injected order handles it.
            var operationHandler = _internalHandlers.FirstOrDefault(x => x.CanHandle(performOperation));

            if (operationHandler == null)
            {
                _logger.Warning("Unable to handle message: {Operation}", performOperation.OperationName);
                return new MessageBase<Nil>
                {
                    Result = false
                };
            }
            
            // Sent before the handler runs, so the operation is reported with the true flag even
            // if Handle later returns false or throws.
            _ncpTelemetry.Send(performOperation.NcpMessageId, performOperation.OperationName, true,
                performOperation.DisplayContext);

            var result = operationHandler.Handle(performOperation);

            return new MessageBase<Nil>
            {
                Result = result
            };
        }
    }
}

/*
 * Routes a perform-operation message to a notification action. The first injected converter that
 * accepts the message turns it into a NotificationAction, and the first action handler that
 * accepts the "ncp" trigger and that action runs it. CanHandle only checks that some converter
 * accepts the message. Handle repeats the same lookup, so the two agree as long as converters
 * answer the same way both times.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    using System.Collections.Generic;
    using System.Linq;
    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Common.Interface.Notifications;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Service.Core.Notifications;
    using DryIocAttributes;
    using Serilog;

    [ExportEx(typeof(IPerformOperationHandler))]
    internal class NotificationGenericHandler : IPerformOperationHandler
    {
        #region Members

        /// <summary>
        /// Converters are tried in injection order and the first whose CanConvert returns true
        /// wins, so converters that accept the same operation depend on that order.
        /// </summary>
        private readonly IPerformOperationMessageConverter[] _converters;
        private readonly INotificationActionHandler[] _actionHandlers;
        private readonly ILogger _logger = LoggerFactory.GetLogger<PerformOperationMessageHandler>();

        #endregion

        #region Ctor

        public NotificationGenericHandler(IEnumerable<IPerformOperationMessageConverter> converters, IEnumerable<INotificationActionHandler> actionHandlers)
        {
            _converters = converters.ToArray();
            _actionHandlers = actionHandlers.ToArray();
        }

        #endregion

        #region Public methods

        public bool CanHandle(PerformOperation message)
        {
            IPerformOperationMessageConverter converter = _converters.FirstOrDefault(x => x.CanConvert(message));
            if (converter == null)
            {
                _logger.Warning("Unable to handle message: {Id}", message.Id);
                return false;
            }

            return true;
        }

        public bool Handle(PerformOperation message)
        {
            IPerformOperationMessageConverter converter = _converters.FirstOrDefault(x => x.CanConvert(message));
            if (converter == null)
            {
                _logger.Warning("Unable to handle message: {Id}", message.Id);
                return false;
            }

            // A new trigger is created for each message. Action handlers choose by both the
            // trigger and the action.
            var trigger = Trigger.Create("ncp");
            NotificationAction action = converter.Convert(message);

            INotificationActionHandler handler = _actionHandlers.FirstOrDefault(x => x.CanHandle(trigger, action));
            // Returns false, without logging, when a converter produced an action but no action
            // handler accepted it. Exceptions from Convert or from the handler reach the caller.
            handler?.Handle(trigger, action);

            return handler != null;
        }

        #endregion
    }
}

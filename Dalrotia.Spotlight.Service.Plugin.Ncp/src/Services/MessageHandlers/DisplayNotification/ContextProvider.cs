/*
 * Chooses how an NCP display notification is shown by fetching the message's stored record through
 * the communicator and reading the record's subject. A subject of "MainUiOverlay", in any letter
 * case, selects MainUiOverlay. Any other subject, a failed lookup or an exception falls back to
 * Alert.
 */
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.DisplayNotification
{
    [ExportEx(typeof(IContextProvider), IfAlreadyExported.AppendNotKeyed)]
    internal class ContextProvider : IContextProvider
    {
        private readonly INcpCommunicator _ncpCommunicator;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ContextProvider>(Component.NCP);

        public ContextProvider(INcpCommunicator ncpCommunicator)
        {
            _ncpCommunicator = ncpCommunicator;
        }

        public DisplayContext GetDisplayContext(Oxygen.Ncp.Commands.DisplayNotificationMessage message)
        {
            Maybe<Oxygen.Ncp.Db.MCRecordData> maybeRecord = GetRecord(message.MtsMessageID);

            // Example: the subject "mainuioverlay" gives MainUiOverlay, while "Promo" or no record
            // at all gives Alert.
            return maybeRecord.Match(r =>
                                         string.Equals(r.MessageSubject, "MainUiOverlay", System.StringComparison.OrdinalIgnoreCase)
                                             ? DisplayContext.MainUiOverlay
                                             : DisplayContext.Alert,
                                     () => DisplayContext.Alert);
        }

        /// <summary>
        /// This returns None instead of throwing, so GetDisplayContext always has a context to
        /// return.
        /// </summary>
        private Maybe<Oxygen.Ncp.Db.MCRecordData> GetRecord(string id)
        {
            try
            {
                Oxygen.Ncp.Commands.MessageBase<Oxygen.Ncp.Db.MCRecordData> response =
                    _ncpCommunicator.SendCommand<Oxygen.Ncp.Db.MCRecordData>(new Oxygen.Ncp.Commands.GetMCRecordMessage
                                                                                 {
                                                                                     NCPMessageId = id
                                                                                 });

                // A record needs both a payload and a true Result; a payload that comes with a
                // false Result is discarded.
                if (response?.Payload != null && response.Result)
                {
                    // The record is implicitly converted to a Maybe that holds it.
                    return response.Payload;
                }

                _logger.Warning("Failed to get the record for ncp message {NcpMessageId}. Result: {Result}", id, response?.Result);
            }
            catch (System.Exception e)
            {
                // Communication errors are logged and end as None, which leads to the Alert
                // context.
                _logger.Error(e, "Failed to get the record for ncp message {NcpMessageId}", id);
            }

            return Maybe.None;
        }
    }
}

/*
 * Converts operations with no parameters to read into parameterless notification actions by
 * looking up the operation name in a fixed table. For example, "optimizer.ui.runscan" becomes
 * "start_optimizer_scan". CanConvert rejects names not in the table, and Convert throws for them.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    using System;
    using System.Collections.Generic;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Common.Interface.Notifications;

    using DryIocAttributes;

    [ExportEx(typeof(IPerformOperationMessageConverter))]
    public class SimpleOperationConverter : IPerformOperationMessageConverter
    {
        /// <summary>
        /// Keys use the default case-sensitive ordinal comparer. A null operation name makes
        /// TryGetValue throw ArgumentNullException.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> _operationNameMap =
            new Dictionary<string, string>
                {
                    { "system.command.restart", "restart_computer" },
                    { "softwareupdater.ui.runscan", "start_software_updater_scan" },
                    { "optimizer.ui.runscan", "start_optimizer_scan" },
                    { "smartscan.ui.runscan", "start_smartscan" },
                    { "smartscan.notifications.suppress", "dont_show_again" },
                    { "spotlight.ui.preload", "preload_ui" }
                };

        #region IPerformOperationMessageConverter Members

        public bool CanConvert(PerformOperation message)
        {
            var command = GetCommand(message.OperationName);
            return !string.IsNullOrEmpty(command);
        }

        public NotificationAction Convert(PerformOperation message)
        {
            var command = GetCommand(message.OperationName);
            // Convert repeats the lookup and throws ArgumentException itself rather than relying
            // on the caller having checked CanConvert.
            if (string.IsNullOrEmpty(command))
            {
                throw new ArgumentException();
            }

            return new NotificationAction(command);
        }

        private string GetCommand(string operationName)
        {
            return _operationNameMap.TryGetValue(operationName, out var operation) ? operation : null;
        }

        #endregion
    }
}

/*
 * Maps three background-scan notification commands to one command-line action that shows
 * background scan results. It hands impersonation and a per-action parameters-provider factory to
 * its base class, which consumes these mappings.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner.Notifications
{
    [ExportEx(typeof(INotificationActionHandler))]
    public class BackgroundScanActionHandler : StartUiActionHandlerBase
    {
        public BackgroundScanActionHandler(IImpersonate impersonate, IFactory<Common.Interface.Notifications.NotificationAction, INotificationActionParametersProvider> parametersProviderFactory)
            : base(impersonate, parametersProviderFactory)
        {
        }

        /// <summary>
        /// All three commands map to the same action with a false second argument, and the x and y
        /// element names are dropped by the unnamed return type, so adding a command means adding
        /// one more tuple here.
        /// </summary>
        protected override IEnumerable<ValueTuple<string, CommandLineArgument>> GetCommandMappings()
        {
            return new[]
            {
                (x: "review_background_scan", y: new CommandLineArgument(CommandLineActionId.ShowBackgroundScanResults, false)),
                (x: "review_background_scan_outdated_apps", y: new CommandLineArgument(CommandLineActionId.ShowBackgroundScanResults, false)),
                (x: "review_background_scan_junk_files", y: new CommandLineArgument(CommandLineActionId.ShowBackgroundScanResults, false))
            };
        }
    }
}

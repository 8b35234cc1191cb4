/*
 * Base for notification action handlers that start the main UI with a command-line argument chosen
 * by the action's command. A subclass supplies the command-to-argument pairs, and these are turned
 * into a dictionary once, on first use. CanHandle checks whether the action's command is in that
 * map. Handle looks up the argument, attaches query parameters from a provider built for the
 * action, and adds source and sourceVariant arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Core.Utils;
using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;
using Dalrotia.Functional;

using DryIocAttributes;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public abstract class StartUiActionHandlerBase : ProcessLauncherBase, INotificationActionHandler
    {
        private readonly IFactory<NotificationAction, INotificationActionParametersProvider> _parametersProviderFactory;
        private readonly Lazy<Dictionary<string, CommandLineArgument>> _commandlineArgumentMap;

        protected abstract IEnumerable<(string command, CommandLineArgument commandlineArgument)> GetCommandMappings();

        protected StartUiActionHandlerBase(IImpersonate impersonate, IFactory<NotificationAction, INotificationActionParametersProvider> parametersProviderFactory) : base(impersonate)
        {
            _parametersProviderFactory = parametersProviderFactory;
            // Lazy delays the call to the abstract GetCommandMappings until after construction. A
            // command that appears twice makes ToDictionary throw on first access.
            _commandlineArgumentMap = new Lazy<Dictionary<string, CommandLineArgument>>(() => GetCommandMappings().ToDictionary(tuple => tuple.command, tuple => tuple.commandlineArgument));
        }

        public virtual bool CanHandle(Trigger trigger, NotificationAction action)
        {
            // A null action or command is looked up as the empty string, so it is handled only if
            // a mapping uses that key.
            return _commandlineArgumentMap.Value.ContainsKey(action?.Command ?? string.Empty);
        }

        public void Handle(Trigger trigger, NotificationAction action)
        {
            // Unlike CanHandle, this reads action.Command directly, so action must not be null. An
            // unmapped command starts nothing.
            _commandlineArgumentMap.Value
                .GetValueOrNone(action.Command ?? string.Empty)
                .MatchSome(commandlineArgument =>
                    StartMainUi(new[]
                    {
                            commandlineArgument.WithQueryParameters(_parametersProviderFactory.Create(action)),
                            new CommandLineArgument("source", "ipm", false),
                            new CommandLineArgument("sourceVariant",  trigger.Name, false)
                    }));
        }
    }
}

/*
 * Runs the upsell flow with the Speedup source, both as an app command and as the ShowTrial
 * command-line action. A non-empty parameter is parsed by IAppCommandParameterParser, and its
 * Options are passed on as extra parameters. A null or empty parameter passes an empty dictionary.
 * The module is always passed as null.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using DryIocAttributes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    public class ShowTrialCommand : IAppCommand, ICommandLineAction
    {
        private readonly IUpsellFlow _upsellFlow;
        private readonly IAppCommandParameterParser _parameterParser;
        public ShowTrialCommand(IUpsellFlow upsellFlow, IAppCommandParameterParser parameterParser)
        {
            _upsellFlow = upsellFlow;
            _parameterParser = parameterParser;
        }

        public string Name => nameof(ShowTrialCommand);

        public CommandLineActionId ActionId => CommandLineActionId.ShowTrial;

        public async Task ExecuteAsync(string parameter)
        {
            IReadOnlyDictionary<string, string> additionalParameters = string.IsNullOrEmpty(parameter)
                ? EmptyOptions
                : _parameterParser.Parse(parameter)
                    .Options;
            await _upsellFlow.RunAsync(UrlSource.Speedup
                , null
                , additionalParameters);
        }

        /// <summary>
        /// An expression-bodied property, so each access creates a new empty dictionary and no
        /// instance is shared between calls.
        /// </summary>
        private static IReadOnlyDictionary<string, string> EmptyOptions => new Dictionary<string, string>();
    }
}

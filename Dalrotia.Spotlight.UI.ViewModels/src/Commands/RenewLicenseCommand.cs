/*
 * Runs the license renewal flow with options parsed from the command parameter. The class is
 * exported both as an app command and as a command-line action.
 */
using System.Threading.Tasks;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(ICommandLineAction), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class RenewLicenseCommand : IAppCommand, ICommandLineAction
    {
        private readonly IRenewalFlow _renewalFlow;
        private readonly IAppCommandParameterParser _parser;

        public RenewLicenseCommand(IRenewalFlow renewalFlow, IAppCommandParameterParser parser)
        {
            _renewalFlow = renewalFlow;
            _parser = parser;
        }

        public string Name => "RenewLicenseCommand";

        public CommandLineActionId ActionId => CommandLineActionId.RenewLicense;

        public async Task ExecuteAsync(string parameter)
        {
            // The guard stops a null or empty parameter before it reaches the parser or the
            // renewal flow.
            Guard.NotNullOrEmpty(parameter, nameof(parameter));

            // Only the Options part of the parse result is passed on. The command completes only
            // once the awaited flow does.
            await _renewalFlow.RunAsync(_parser.Parse(parameter).Options);
        }
    }
}

/*
 * Starts license verification with a custom login token taken from the command parameter, for the
 * CustomLoginToken command-line action. The parameter goes through a Guard not-null-or-empty check
 * before any work. The verification call then runs on a thread pool thread through ITaskRunner,
 * and ExecuteAsync awaits it.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    internal sealed class VerifyCustomLoginToken : IAppCommand, ICommandLineAction
    {
        private readonly ILicenseServiceClient _licenseService;
        private readonly ITaskRunner _taskRunner;

        public VerifyCustomLoginToken(ILicenseServiceClient licenseService, ITaskRunner taskRunner)
        {
            _licenseService = licenseService;
            _taskRunner = taskRunner;
        }

        public string Name => nameof(VerifyCustomLoginToken);
        public CommandLineActionId ActionId => CommandLineActionId.CustomLoginToken;

        public async Task ExecuteAsync(string parameter)
        {
            Guard.NotNullOrEmpty(parameter, nameof(parameter));
            await _taskRunner.RunOnThreadPoolThread(() => _licenseService.StartVerification(new VerifyLicenseArgs{CustomLoginToken = parameter}));
        }
    }
}

/*
 * Starts user registration unless the profile model reports that the user is registered. The
 * lookup runs under a token that cancels after ten seconds. Where keeps only a true result, so
 * MatchNone starts registration both when the user is not registered and when the lookup gives no
 * answer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    public sealed class StartUserRegistrationFlowCommand : IAppCommand, ICommandLineAction
    {
        /// <summary>
        /// Bounds the registration lookup. For example, a lookup still running after 10 seconds is
        /// signalled to cancel through the token.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private readonly IUserProfileModel _userProfileModel;
        private readonly IUserRegistrationFlow _registrationFlow;

        public StartUserRegistrationFlowCommand(IUserProfileModel userProfileModel, IUserRegistrationFlow registrationFlow)
        {
            _userProfileModel = userProfileModel;
            _registrationFlow = registrationFlow;
        }

        public string Name => nameof(StartUserRegistrationFlowCommand);

        public CommandLineActionId ActionId => CommandLineActionId.StartUserRegistrationFlow;

        public async Task ExecuteAsync(string parameter)
        {
            // The using block disposes the token source once the check and the MatchNone call are
            // done.
            using (var cts = new CancellationTokenSource(Timeout))
            {
                var result = await _userProfileModel.IsUserRegisteredAsync(cts.Token);
                result.Where(isRegistered => isRegistered)
                    .MatchNone(() => _registrationFlow.RegisterUserAsync());
            }
        }
    }
}

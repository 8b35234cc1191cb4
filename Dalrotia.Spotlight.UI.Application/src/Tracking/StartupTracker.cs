using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.ViewModels.Helper;

namespace Dalrotia.Spotlight.UI.Application.Tracking
{
    [DryIocAttributes.ExportEx(typeof(IStartupTracker))]
    public class StartupTracker : IStartupTracker
    {
        private readonly ICommandLineArgs _commandLineArgs;
        private readonly ITelemetryServiceClient _telemetryServiceClient;

        public StartupTracker(ICommandLineArgs commandLineArgs, ITelemetryServiceClient telemetryServiceClient)
        {
            _commandLineArgs = commandLineArgs;
            _telemetryServiceClient = telemetryServiceClient;
        }

        public void SendAppOpenEvent()
        {
            // The tracking source comes only from the source parameter and may be null.
            var source = _commandLineArgs.GetParameterValue(CommandLineArg.source, null);
            // sourceVariant wins. systrayIconIdentifier is read only when sourceVariant is null, and
            // both may be absent, leaving SourceVariant null.
            var sourceVariant = _commandLineArgs.GetParameterValue(CommandLineArg.sourceVariant, null) ?? _commandLineArgs.GetParameterValue(CommandLineArg.systrayIconIdentifier, null);

            var args = new TelemetryAppOpenedArgs { Source = source, SourceVariant = sourceVariant };

            // Only the first action is reported. With no actions, Action stays unset.
            _commandLineArgs.GetActions().FirstOrNone().MatchSome(some => args.Action = some.ToString());

            _telemetryServiceClient.AppOpened(args);
        }
    }
}

/*
 * Records a button-click telemetry event and then runs the upsell flow from the Prime sidebar
 * source. The command parameter is ignored, and the flow gets no module and no extra parameters.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using DryIocAttributes;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand), IfAlreadyExported.AppendNotKeyed)]
    public class ShowPrimePageCommand : IAppCommand
    {
        private readonly ITelemetryServiceClient _telemetry;
        private readonly IUpsellFlow _upsellFlow;

        public ShowPrimePageCommand(ITelemetryServiceClient telemetry,  IUpsellFlow upsellFlow)
        {
            _telemetry = telemetry;
            _upsellFlow = upsellFlow;
        }

        public string Name => nameof(ShowPrimePageCommand);

        public async Task ExecuteAsync(string parameter)
        {
            // Telemetry is sent before the flow is awaited, so the click is recorded even if the
            // flow later fails.
            _telemetry.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "get_pro" });
            await _upsellFlow.RunAsync(UrlSource.GetPrimeInSidebar, null, null);
        }
    }
}

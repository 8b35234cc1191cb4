/*
 * Records a button-click telemetry event and then runs the upsell flow from the Pro sidebar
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
    public class ShowProPageCommand : IAppCommand
    {
        private readonly ITelemetryServiceClient _telemetry;
        private readonly IUpsellFlow _upsellFlow;

        public ShowProPageCommand(ITelemetryServiceClient telemetry,  IUpsellFlow upsellFlow)
        {
            _telemetry = telemetry;
            _upsellFlow = upsellFlow;
        }

        public string Name => nameof(ShowProPageCommand);

        public async Task ExecuteAsync(string parameter)
        {
            _telemetry.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "get_pro" });
            // Awaiting RunAsync means the command completes only when the flow's task finishes,
            // and any exception from the flow surfaces from ExecuteAsync.
            await _upsellFlow.RunAsync(UrlSource.GetProInSidebar,null,null);
            
        }
    }
}

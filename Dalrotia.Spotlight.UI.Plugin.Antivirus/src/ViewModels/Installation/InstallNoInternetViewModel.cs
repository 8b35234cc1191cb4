/*
 * Provides the page shown when an antivirus download fails while no internet connection is
 * reported. Like the error page, it only forwards its services to InstallErrorViewModelBase, so
 * the two pages share behavior and differ only in type.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    /// <summary>
    /// Exported under its own type so ShowNoInternetConnectionView can request it separately from
    /// InstallErrorViewModel.
    /// </summary>
    [ExportEx]
    public class InstallNoInternetViewModel : InstallErrorViewModelBase
    {
        public InstallNoInternetViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IProduct product,
            ISecurityViewModel securityViewModel,
            IInstallWorkflow installWorkflow,
            IInstallationTileProgress progress,
            INavigationService navigationService)
            : base(
                telemetryService,
                translator,
                product,
                securityViewModel,
                installWorkflow,
                progress,
                navigationService)
        { }
    }
}

/*
 * Provides the error page of the antivirus installation flow. It adds no members and passes every
 * injected service unchanged to InstallErrorViewModelBase, so all of its behavior comes from that
 * base class. Its separate type is what lets the proxy show it apart from the no-internet page.
 */
using System.Reactive;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;


namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    /// <summary>
    /// Exported to the DryIoc container under its own type, which is the type
    /// InstallProxyViewModel.ShowErrorView requests.
    /// </summary>
    [ExportEx]
    public class InstallErrorViewModel : InstallErrorViewModelBase
    {
        public InstallErrorViewModel(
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

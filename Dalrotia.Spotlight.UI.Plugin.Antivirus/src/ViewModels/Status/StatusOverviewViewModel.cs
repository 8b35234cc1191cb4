using System.Collections.Generic;
using System.Windows.Input;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Status
{
    /// <summary>
    /// The protection status of the antivirus as the service reports it: read when the page is
    /// shown and kept current from the service's change events. A status with issues can be handed
    /// back to the service to fix; the fixed status then arrives as a change.
    /// </summary>
    [ExportEx]
    public class StatusOverviewViewModel : SecurityViewModelBase
    {
        private readonly IProtectionStatusServiceClient _protectionStatusClient;
        private Maybe<AntivirusOverallStatus> _status = Maybe<AntivirusOverallStatus>.None;

        public StatusOverviewViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IProduct product,
            IProtectionStatusServiceClient protectionStatusClient)
            : base(telemetryService, translator, product)
        {
            _protectionStatusClient = protectionStatusClient;
            _protectionStatusClient.ProtectionStatusChanged += (sender, args) => Status = args.Status;

            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    CanNavigateTo = true,
                    LocId = "MainMenuSecurity",
                    ViewKey = "SecurityTiles"
                },
                new BreadCrumbItem
                {
                    CanNavigateTo = false,
                    LocId = "SecurityAntivirusStatusTileTitle"
                }
            };
        }

        public List<BreadCrumbItem> BreadCrumbItems { get; }

        /// <summary>
        /// None while the service has not told the status or could not work it out.
        /// </summary>
        public Maybe<AntivirusOverallStatus> Status
        {
            get => _status;
            private set
            {
                _status = value;
                RaisePropertyChanged(nameof(Status));
                RaisePropertyChanged(nameof(IsStatusKnown));
                RaisePropertyChanged(nameof(IsProtected));
                RaisePropertyChanged(nameof(HasIssues));
            }
        }

        public bool IsStatusKnown => _status.HasValue();

        public bool IsProtected => _status.HasValue(IsSecure);

        public bool HasIssues => _status.HasValue(s => !IsSecure(s));

        public ICommand FixIssuesCommand => GetCommand(nameof(FixIssuesCommand), FixIssues);

        /// <summary>
        /// Asks for a fresh status from the engine; a failed request leaves the status unknown.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            var response = _protectionStatusClient.GetProtectionStatus(new GetProtectionStatusArgs { ForceRefresh = true });
            Status = response.Response == EResponse.Success ? response.AntivirusStatus : Maybe<AntivirusOverallStatus>.None;

            base.OnShowView(previousViewModel);
        }

        private void FixIssues()
        {
            _status.Where(s => !IsSecure(s)).MatchSome(status =>
                _protectionStatusClient.FixIssues(new FixIssuesArgs { AntivirusOverallStatus = status }));
        }

        private static bool IsSecure(AntivirusOverallStatus status) =>
            status == AntivirusOverallStatus.ComputerSecure || status == AntivirusOverallStatus.Ok;
    }
}

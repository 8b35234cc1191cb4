/*
 * Supplies the runtime properties of the identity assistant navigation item, exported under the
 * name IdentityAssistantAvailable. Item visibility is computed once, at construction. It requires
 * the IntegratedAppStore feature to be absent and the identity assistant logic to report
 * availability. Selecting the item records a telemetry click. When the tile action is
 * OpenPwmDashboard, selection opens the web dashboard and is refused.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant
{
    [ExportEx("IdentityAssistantAvailable", typeof(IRuntimePropertyProvider))]
    public class IdentityAssistantPropertyProvider : IRuntimePropertyProvider
    {
        private readonly IIdentityAssistantLogic _identityAssistantLogic;
        private readonly ITelemetryServiceClient _telemetryService;
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public IdentityAssistantPropertyProvider(IIdentityAssistantLogic identityAssistantLogic,
            ITelemetryServiceClient telemetryService, IReadOnlyProductFeatureSet featureSet)
        {
            _identityAssistantLogic = identityAssistantLogic;
            _telemetryService = telemetryService;
            _featureSet = featureSet;

            // Visibility is evaluated here only, not on each read. The badge starts out visible.
            IsItemVisible = new UpdatableObservableProperty<bool>(IsAvailable());
            IsBadgeVisible = new UpdatableObservableProperty<bool>(true);
        }

        public IReactiveProperty<bool> IsItemVisible { get; }

        public IReactiveProperty<bool> IsBadgeVisible { get; }

        public bool IsSelectable()
        {
            // Telemetry is sent on every selection attempt, including attempts that end up opening
            // the dashboard.
            _telemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "identity_assistant_left_navigation" });

            if (_identityAssistantLogic.GetTileAction() == TileAction.OpenPwmDashboard)
            {
                _identityAssistantLogic.OpenWebDashboard();
                // Returning false keeps the item unselected, because the web dashboard was opened
                // in its place.
                return false;
            }

            return true;
        }

        private bool IsAvailable()
        {
            // A missing IntegratedAppStore entry reads as false, which allows visibility. The
            // logic check runs only when that feature is absent.
            return !_featureSet.Contains("IntegratedAppStore").GetValueOrDefault() && _identityAssistantLogic.IsAvailable();
        }
    }
}

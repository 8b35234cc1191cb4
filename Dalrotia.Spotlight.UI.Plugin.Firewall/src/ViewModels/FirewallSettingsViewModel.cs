/*
 * Backs the firewall settings page. It mirrors the firewall's on/off state and two protection
 * options into bindable properties, and pushes changes back through the firewall model. Status and
 * license changes arrive on the UI scheduler. The `_original*` fields keep the last value the
 * model confirmed, so a bound toggle can be reverted when a call fails or the user cancels.
 * Turning the firewall on without a license first runs the purchase flow. Turning it off waits for
 * the user to confirm in a dialog.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    using System;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using DryIocAttributes;

    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
    using Dalrotia.Spotlight.UI.Common.AppCommands;
    using Dalrotia.Spotlight.UI.Common.Commands;
    using Dalrotia.Spotlight.UI.Common.EventArgs;
    using Dalrotia.Spotlight.UI.Common.Interfaces;
    using Dalrotia.Spotlight.UI.Common.ViewModels;
    using Dalrotia.Spotlight.UI.Plugin.Firewall.Services;
    using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog;
    using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;

    using Prism.Commands;


    [ExportEx]
    internal class FirewallSettingsViewModel : ViewModel
    {
        private readonly IFirewallModel _firewallModel;
        private readonly IMessageBox _messageBox;
        private readonly IFirewallUpsellFlow _upsellFlow;
        private readonly IAppCommandsDispatcher _appCommands;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;

        /// <summary>
        /// Last values confirmed by the model. When a change fails or is cancelled, these are
        /// copied back into the bound properties.
        /// </summary>
        private bool _originalIsFirewallActive;
        private bool _originalIsAutoAllowTrustedApps;
        private bool _originalIsAutoBlockIntruders;


        public FirewallSettingsViewModel(
            IFirewallModel firewallModel,
            IMessageBox messageBox,
            IFirewallUpsellFlow upsellFlow,
            IAppCommandsDispatcher appCommands,
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            IEndpointProtectionInfo endpointProtectionInfo,
            [ImportEx("UiScheduler")] IScheduler uiScheduler)
            : base(telemetry, translator)
        {
            _firewallModel = firewallModel;
            _messageBox = messageBox;
            _upsellFlow = upsellFlow;
            _appCommands = appCommands;
            _endpointProtectionInfo = endpointProtectionInfo;

            // The firewall command is asynchronous because turning it on may await the purchase
            // flow and the model. The two option commands run synchronously.
            SetFirewallStateCommand = new AsyncCommand<bool?>(SetFirewallStateAsync);
            SetAutoAllowTrustedAppsCommand = new DelegateCommand<bool?>(SetAutoAllowTrustedApps);
            SetAutoBlockIntrudersCommand = new DelegateCommand<bool?>(SetAutoBlockIntruders);

            // Both subscriptions are registered for disposal with the view model. ObserveOn makes
            // the property updates run on the UI scheduler.
            this.RegisterDisposable(
                _firewallModel.StatusFeed.ObserveOn(uiScheduler).Subscribe(
                    isActive =>
                    {
                        // A null status is treated as off.
                        OnFirewallStateUpdated(isActive.GetValueOrDefault());
                    }),
                _upsellFlow.IsLicensePurchasedFeed.ObserveOn(uiScheduler).Subscribe(
                    _ =>
                    {
                        // The license state decides both which settings are shown and whether the
                        // switch can read as on, so both are recomputed after a license change.
                        this.Refresh();
                        this.ResetFirewallState();
                    }));
        }


        public ICommand SetFirewallStateCommand { get; }

        public ICommand SetAutoAllowTrustedAppsCommand { get; }

        public ICommand SetAutoBlockIntrudersCommand { get; }

        public bool IsFirewallActive
        {
            get => this.GetProperty<bool>();
            set
            {
                // SetProperty returns false when the value is unchanged, so the text notification
                // is raised only on a real change.
                if (!SetProperty(value))
                {
                    return;
                }

                RaisePropertyChanged(nameof(IsFirewallActiveText));
            }
        }

        public string IsFirewallActiveText => this.Translation.Translate(this.IsFirewallActive ? "FirewallSettingsOn" : "FirewallSettingsOff");

        public bool IsAutoAllowTrustedApps
        {
            get => this.GetProperty<bool>();
            set => this.SetProperty(value);
        }

        public bool IsAutoBlockIntruders
        {
            get => this.GetProperty<bool>();
            set => this.SetProperty(value);
        }

        public bool IsAllowTrustedAppsVisible => this._endpointProtectionInfo.IsChangingAutoAllowTrustedAppsSupported;

        private bool IsPro => this._upsellFlow.IsLicensePurchased;


        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);

            // Status and settings are reloaded each time the page is shown.
            this.Refresh();
        }

        private void OnFirewallStateUpdated(bool isActive)
        {
            _originalIsFirewallActive = isActive;

            ResetFirewallState();
        }

        private bool GetFirewallState()
        {
            // The switch reads on only if the model reports active and a license is purchased. For
            // example, an active status with no license shows off.
            return _originalIsFirewallActive && _upsellFlow.IsLicensePurchased;
        }

        private async Task SetFirewallStateAsync(bool? state)
        {
            // Requesting the state already shown does nothing. A null state never equals a bool,
            // so it falls through to the turn-off branch.
            if (state == this.GetFirewallState())
            {
                return;
            }

            if (state == true)
            {
                await TurnOnFirewallAsync();
            }
            else
            {
                // Turning off happens only in the dialog callback, ProceedTurnOffFirewall.
                this._messageBox.Show(
                    ViewModel.GetViewModel<TurnOffConfirmationViewModel>(),
                    this.Translation.Translate("FirewallSdkTurnOffDialogTitle"),
                    this.Translation.Translate("FirewallSdkTurnOffDialogSubtitle"),
                    this.ProceedTurnOffFirewall);
            }
        }

        private async Task TurnOnFirewallAsync()
        {
            if (IsPro)
            {
                bool success = await _firewallModel.TurnOnEndpointProtectionFirewallAsync();

                if (!success)
                {
                    // On failure the switch goes back to the last reported state.
                    ResetFirewallState();
                }

                return;
            }

            // Without a license, the purchase flow runs first. Afterwards the settings page is
            // shown again through the dispatched command, whatever the result.
            PurchaseFlowResult purchaseResult = await this._upsellFlow.RunAsync(
                CancellationToken.None);

            await this._appCommands.DispatchAsync("ShowSettingsCommand", "Firewall");

            // The code continues if the purchase succeeded, or if a license is present by now
            // anyway.
            if (purchaseResult != PurchaseFlowResult.Success && !IsPro)
            {
                ResetFirewallState();
                return;
            }

            bool status = await _firewallModel.TurnOnEndpointProtectionFirewallAsync();

            if (!status)
            {
                ResetFirewallState();
            }

            Refresh();
        }

        private void ProceedTurnOffFirewall(ModalDialogResultEventArgs args)
        {
            // Any answer other than Yes leaves the firewall on, so the switch is reset to match.
            if (args.Result != ModalDialogResult.Yes)
            {
                ResetFirewallState();
                return;
            }

            bool success = this._firewallModel.TurnOffEndpointProtectionFirewall();

            if (!success)
            {
                ResetFirewallState();
            }

            // The status is refreshed after every confirmed attempt, whether it succeeded or
            // failed.
            this._firewallModel.RefreshStatus();
        }

        private void SetAutoAllowTrustedApps(bool? state)
        {
            // A null state is sent as false. The original value is updated only after the model
            // accepts the change.
            bool success = this._firewallModel.SetAutoAllowTrustedApps(state == true);

            if (success)
            {
                this._originalIsAutoAllowTrustedApps = state == true;
            }
            else
            {
                // On failure the bound toggle returns to the last accepted value.
                this.IsAutoAllowTrustedApps = this._originalIsAutoAllowTrustedApps;
            }
        }

        private void SetAutoBlockIntruders(bool? state)
        {
            // Same flow as SetAutoAllowTrustedApps: send the value, then either record it or
            // revert the toggle.
            bool success = this._firewallModel.SetAutoBlockIntruders(state == true);

            if (success)
            {
                this._originalIsAutoBlockIntruders = state == true;
            }
            else
            {
                this.IsAutoBlockIntruders = this._originalIsAutoBlockIntruders;
            }
        }

        private void ResetFirewallState()
        {
            IsFirewallActive = GetFirewallState();

            // Both notifications are raised explicitly, because the setter stays silent when the
            // value has not changed, and bindings still need to re-read it.
            RaisePropertyChanged(nameof(IsFirewallActive));
            RaisePropertyChanged(nameof(IsFirewallActiveText));
        }

        private void Refresh()
        {
            this._firewallModel.RefreshStatus();
            // GetSettings yields an optional value. When no settings are present, the option
            // toggles keep their current values.
            this._firewallModel.GetSettings().MatchSome(this.ApplySettings);
        }

        private void ApplySettings(FirewallSettings settings)
        {
            // Without a license, both options are shown as on and stored as originals, ignoring
            // the values the model returned.
            if (IsPro)
            {
                this.IsAutoAllowTrustedApps = this._originalIsAutoAllowTrustedApps = settings.AutoAllowTrustedApps;
                this.IsAutoBlockIntruders = this._originalIsAutoBlockIntruders = settings.AutoBlockIntruders;
            }
            else
            {
                this.IsAutoAllowTrustedApps = this._originalIsAutoAllowTrustedApps = true;
                this.IsAutoBlockIntruders = this._originalIsAutoBlockIntruders = true;
            }
        }
    }
}

/*
 * Drives the dashboard VPN tile: each status transition from the VPN state machine becomes an
 * IState, which updates the description, command and error feeds and the current state read by the
 * command. Pressing the tile maps the current state to an action (turning the VPN on, turning it
 * off or starting the upgrade flow), sends a telemetry click for it and runs it, routing turn-on
 * and upgrade through the connect guard. While connecting or disconnecting no action exists, so
 * the command is disabled.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using DryIocAttributes;
using Prism.Commands;
using Dalrotia.Functional;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using Dalrotia.Spotlight.UI.Plugin.Vpn.QuickActions.States;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.UI.Plugin.Vpn.Models;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.Plugin.Vpn.TradeCompliance;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.QuickActions
{
    [ExportEx(typeof(IQuickAction))]
    internal sealed class VpnQuickAction : IQuickAction, IDisposable
    {
        /// <summary>
        /// Member names double as the telemetry button name, and the two command members match the
        /// strings passed to the command dispatcher.
        /// </summary>
        private enum ActionDescriptor
        {
            TurnOnVpnCommand,
            TurnOffVpnCommand,
            Upgrade
        }

        public string Id => "Vpn";

        /// <summary>
        /// The title never changes, so a BehaviorSubject seeded with one label replays it to every
        /// subscriber.
        /// </summary>
        public IObservable<ILabel> TitleFeed { get; } =
            new BehaviorSubject<ILabel>(new Label("QuickActionVpn", "QuickActionVpnTitle"));

        public IObservable<ILabel> DescriptionFeed => _descriptionFeed;

        public IObservable<ILabel> CommandFeed => _commandFeed;

        public string IconId => "imgPrivacyVpnTile";

        public ICommand Command => _executeCommand;

        public bool IsExternal => false;

        public IObservable<bool> HasErrorFeed => _hasErrorFeed;

        private readonly IDashboardTelemetry _telemetry;
        private readonly IUpsellFlow _upsellFlow;
        private readonly IVpnConnectGuard _vpnConnectGuard;

        private readonly UpdatableObservableProperty<ILabel?> _descriptionFeed = new UpdatableObservableProperty<ILabel?>(null);
        private readonly UpdatableObservableProperty<ILabel?> _commandFeed = new UpdatableObservableProperty<ILabel?>(null);
        private readonly UpdatableObservableProperty<bool> _hasErrorFeed = new UpdatableObservableProperty<bool>(false);
        private readonly DelegateCommand _executeCommand;

        private readonly IDisposable _stateFeedSubscription;
        private readonly IAppCommandsDispatcher _appCommandDispatcher;

        /// <summary>
        /// Read by CanExecute and Execute; replaced on each state emission and starts as an
        /// ordinary disconnect to match the StartWith seed.
        /// </summary>
        private IState _currentState = new Disconnected(DisconnectedReason.OrdinaryDisconnect);

        public VpnQuickAction(
            IAppCommandsDispatcher appCommandDispatcher,
            IStateFactory stateFactory,
            IDashboardTelemetry telemetry,
            IVpnStateMachine vpnStateMachine,
            IUpsellFlow upsellFlow,
            IVpnConnectGuard vpnConnectGuard)
        {
            _appCommandDispatcher = appCommandDispatcher;
            _upsellFlow = upsellFlow;
            _vpnConnectGuard = vpnConnectGuard;
            _telemetry = telemetry;

            _executeCommand = new AsyncCommand(Execute, CanExecute);

            // StartWith gives the feeds and command a value before the state machine's first
            // transition arrives.
            _stateFeedSubscription = vpnStateMachine.StateFeed
                .Select(stateFactory.Create)
                .StartWith(new Disconnected(DisconnectedReason.OrdinaryDisconnect))
                .Subscribe(newState =>
                {
                    // The state is stored before RaiseCanExecuteChanged so that CanExecute, when
                    // queried again, sees the new state.
                    _currentState = newState;

                    _descriptionFeed.Update(newState.Description);
                    _commandFeed.Update(newState.Command);
                    _hasErrorFeed.Update(newState.HasError);

                    _executeCommand.RaiseCanExecuteChanged();
                });
        }

        public void Dispose()
        {
            _stateFeedSubscription?.Dispose();
        }

        private async Task Execute()
        {
            // Checked again because the state may have changed between the button enabling and
            // this call; a missing action then makes this a no-op.
            if (!CanExecute())
            {
                return;
            }

            await GetAction(_currentState)
                .Match(
                    Execute,
                    () => Task.CompletedTask);
        }

        private async Task Execute(ActionDescriptor action)
        {
            // Telemetry is sent before the action runs, so a click is recorded even if the action
            // fails.
            _telemetry.ButtonClick(action.ToString()).Send();

            switch (action)
            {
                case ActionDescriptor.Upgrade:
                {
                    await _vpnConnectGuard.GuardAsync(() => _upsellFlow
                        .RunAsync(
                            UrlSource.DashboardTileActionSection,
                            "traffic_limit"));

                    break;
                }

                case ActionDescriptor.TurnOnVpnCommand:
                {
                    await _vpnConnectGuard.GuardAsync(() =>
                    {
                        return _appCommandDispatcher.DispatchAsync(
                            "TurnOnVpnCommand");
                    });

                    break;
                }

                // Turning off goes straight to the dispatcher without the connect guard.
                case ActionDescriptor.TurnOffVpnCommand:
                {
                    await _appCommandDispatcher.DispatchAsync(
                        "TurnOffVpnCommand");

                    break;
                }
            }
        }

        private bool CanExecute()
        {
            return GetAction(_currentState)
                .HasValue();
        }

        /// <summary>
        /// Any Disconnected reason other than TrafficLimitReached, including the error states
        /// labelled retry, maps to turning on; Connecting and Disconnecting fall to the default and
        /// return None, which disables the command.
        /// </summary>
        private static Maybe<ActionDescriptor> GetAction(IState state)
        {
            switch (state)
            {
                case Disconnected disconnected:
                {
                    if (disconnected.Reason == DisconnectedReason.TrafficLimitReached)
                    {
                        return ActionDescriptor.Upgrade;
                    }

                    return ActionDescriptor.TurnOnVpnCommand;
                }

                case Connected _:
                    return ActionDescriptor.TurnOffVpnCommand;

                default:
                    return Maybe.None;
            }
        }
    }
}

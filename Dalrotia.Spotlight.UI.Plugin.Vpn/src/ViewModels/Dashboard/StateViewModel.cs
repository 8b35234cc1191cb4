/*
 * Turns the VPN state machine's status feed into bindable dashboard text, button styling and a
 * single command. Each transition is mapped to an IState by the factory, combined with language
 * changes and moved onto the UI scheduler. There it replaces _currentState and raises change
 * notifications for every derived property. Those properties read _currentState lazily, so they
 * must be notified only after it is swapped. Pressing the command does not act by itself: it
 * pushes the state's ActionDescriptor into ExecuteFeed for a subscriber to carry out.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Plugin.Vpn.Models;
using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard.States;
using DryIocAttributes;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard
{
    [ExportEx(typeof(IStateViewModel))]
    internal class StateViewModel : DisposableViewModel, IStateViewModel
    {
        private readonly ITranslator _translator;
        private readonly IAppResources _appResources;
        private readonly DelegateCommand _command;
        private readonly ISubject<ActionDescriptor> _executeFeed;
        /// <summary>
        /// Starts as an ordinary disconnect so that bindings read a valid state before the first
        /// feed value reaches the UI thread.
        /// </summary>
        private IState _currentState = new Disconnected(DisconnectedReason.OrdinaryDisconnect);

        public StateViewModel(IVpnStateMachine stateMachine, IStateFactory stateFactory, ITranslator translator, IAppResources appResources,
            [ImportEx("UiScheduler")] IScheduler uiScheduler)
        {
            _translator = translator;
            _appResources = appResources;
            // StartWith gives CombineLatest an initial value, so states flow at once instead of
            // waiting for the first language switch. Each later switch re-emits the current state,
            // so translated texts refresh.
            var languageChange = _translator.LanguageChangeFeed.StartWith(Unit.Default);

            _executeFeed = new Subject<ActionDescriptor>();
            _command = new DelegateCommand(Execute, CanExecute);

            AddAnchor(stateMachine.StateFeed.Select(stateFactory.Create).StartWith(new Disconnected(DisconnectedReason.OrdinaryDisconnect))
                .CombineLatest(languageChange, (state, _) => state)
                .ObserveOn(uiScheduler)
                .Subscribe(state =>
                    {
                        _currentState = state;
                        RaisePropertyChanged(nameof(TitleText));
                        RaisePropertyChanged(nameof(CommandText));
                        RaisePropertyChanged(nameof(HasError));
                        RaisePropertyChanged(nameof(IsConnected));
                        RaisePropertyChanged(nameof(IsUpgradeLinkShown));
                        RaisePropertyChanged(nameof(CommandStyle));
                        // Re-evaluates CanExecute, which turns false for states whose command has
                        // no action, such as Connecting.
                        _command.RaiseCanExecuteChanged();
                    }));
        }

        public bool IsConnected => _currentState is Connected;

        /// <summary>
        /// False only for a Disconnected state caused by TrafficLimitReached; every other state
        /// yields true.
        /// </summary>
        public bool IsUpgradeLinkShown =>
            _currentState is not Disconnected disconnected ||
            disconnected.Reason != DisconnectedReason.TrafficLimitReached;

        public bool HasError => _currentState.HasError;

        public string TitleText => _translator.Translate(_currentState.Title.LocId);

        public string CommandText => _translator.Translate(_currentState.Command.Title.LocId);

        public Style CommandStyle =>
            _appResources.TryFindOrDefault<Style>(_currentState.Command.IsPrimary ? "PrimaryButton" : "SecondaryButton");

        public ICommand Command => _command;

        public IObservable<ActionDescriptor> ExecuteFeed => _executeFeed;

        private bool CanExecute() => _currentState.Command.Action != null;

        private void Execute()
        {
            if (_currentState.Command.Action is { } action)
            {
                _executeFeed.OnNext(action);
            }
        }
    }
}

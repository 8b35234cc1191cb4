/*
 * Holds the attached menu in the Normal state while the mouse hovers over the element, with
 * debounce on both edges. Mouse enter and leave each feed one published pipeline, which records
 * the latest event kind at once and runs the matching action only after a delay. The action runs
 * only if no event of the other kind arrived in between. Delayed actions are posted to the
 * synchronization context captured at attach time. Detaching disposes the subscriptions and
 * releases any freeze still held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using Dalrotia.Spotlight.Core.Ui.MainMenu;
using Dalrotia.Spotlight.Core.Ui.Reactive;
using Microsoft.Xaml.Behaviors;

namespace Dalrotia.Spotlight.Core.Ui.Behaviors
{
    internal sealed class MenuStateChangeOnHoverBehavior : Behavior<FrameworkElement>, IDisposable
    {
        /// <summary>
        /// Enter acts after 150 ms and leave after 400 ms, so leaving and coming back within 400 ms
        /// keeps the existing freeze.
        /// </summary>
        private static readonly TimeSpan MouseEnterDelay = TimeSpan.FromMilliseconds(150);
        private static readonly TimeSpan MouseLeaveDelay = TimeSpan.FromMilliseconds(400);

        public static readonly DependencyProperty MenuStateControllerProperty =
            DependencyProperty.Register("MenuStateController",
                typeof(IMenuStateController), typeof(MenuStateChangeOnHoverBehavior));

        private IDisposable _subscriptions;
        /// <summary>
        /// Kind of the most recent mouse event, shared by both feeds; a delayed action checks it to
        /// see whether its own event is still the latest.
        /// </summary>
        private MouseState _state;
        private IDisposable _menuHover;

        public IMenuStateController MenuStateController
        {
            get => GetValue(MenuStateControllerProperty) as IMenuStateController;
            set => SetValue(MenuStateControllerProperty, value);
        }

        public void Dispose()
        {
            _subscriptions?.Dispose();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            var mouseEnter = AssociatedObject.ObserveEvent<System.Windows.Input.MouseEventArgs>("MouseEnter");
            var mouseExit = AssociatedObject.ObserveEvent<System.Windows.Input.MouseEventArgs>("MouseLeave");
            // Subscribe is an iterator, so nothing subscribes until the CompositeDisposable
            // constructor enumerates it here, which is also when SynchronizationContext.Current is
            // captured.
            _subscriptions = new CompositeDisposable(
                Subscribe(mouseEnter, MouseState.Enter, MouseEnterDelay, StartHoverMenu)
                    .Concat(Subscribe(mouseExit, MouseState.Leave, MouseLeaveDelay, StopHoverMenu)));
        }

        protected override void OnDetaching()
        {
            _subscriptions.Dispose();
            StopHoverMenu();
            base.OnDetaching();
        }

        private IEnumerable<IDisposable> Subscribe<T>(IObservable<T> feed, MouseState state, TimeSpan delay,
            Action action)
        {
            // Publish shares one event subscription between both subscribers; Connect comes last
            // so that both are in place before any event flows.
            var pipeLine = feed.Publish();
            yield return pipeLine.Subscribe(_ => { _state = state; });
            yield return pipeLine.Delay(delay)
                .Where(_ => _state == state)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(_ => action());
            yield return pipeLine.Connect();
        }


        private void StartHoverMenu()
        {
            // Holds the menu in Normal until StopHoverMenu disposes the returned token; a freeze
            // still held is kept.
            _menuHover ??= MenuStateController.FreezeMenuState(MenuState.Normal);
        }

        private void StopHoverMenu()
        {
            // With no freeze held this does nothing; clearing the field lets the next enter freeze
            // the menu again.
            _menuHover?.Dispose();
            _menuHover = null;
        }

        private enum MouseState
        {
            Enter,
            Leave
        }
    }
}

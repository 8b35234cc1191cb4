/*
 * Top-level shell state: the menu, title bar, overlay, and the active page with its transition
 * animation. Each navigation transition asks the adapter to switch from the current page to the
 * requested one. When the adapter emits the resulting page, the animation and its direction are
 * set, then ActivePage.
 */
namespace Dalrotia.Spotlight.Core.Ui.Shell
{
    using System;
    using System.Reactive.Disposables;
    using Animations;
    using Foundation;
    using Navigation;

    internal sealed class ShellViewModel : DisposableViewModel, IShellViewModel
    {
        private readonly IViewModelEventsAdapter _adapter;
        private readonly SerialDisposable _transition = new SerialDisposable();

        private object _activePage;
        private IAnimation _animation;
        private AnimationType _animationType;

        public ShellViewModel(
            MainMenu.IMainMenuViewModel mainMenu,
            TitleBar.ITitleBarViewModel titleBar,
            IOverlayViewModel overlay,
            INavigationSource navigation,
            IViewModelEventsAdapter adapter)
        {
            MainMenu = mainMenu;
            TitleBar = titleBar;
            Overlay = overlay;
            _adapter = adapter;

            AddAnchor(_transition);
            AddAnchor(navigation.Transitions.Subscribe(x =>
            {
                // Assigning the serial disposable disposes the previous switch subscription, so a
                // switch still pending from an earlier transition no longer changes the page.
                // ActivePage here is the page shown when the transition arrives.
                _transition.Disposable = adapter.SwitchActivePage(x.Page, ActivePage).Subscribe(p =>
                {
                    // Set before ActivePage, so anything reacting to the page change already sees
                    // this transition's animation. A null animation uses the default and marks the
                    // move Backward; a supplied one marks it Forward.
                    Animation = x.Animation ?? DefaultAnimation.Instance;
                    AnimationType = x.Animation == null ? AnimationType.Backward : AnimationType.Forward;
                    ActivePage = p;
                });
            }));
        }

        public MainMenu.IMainMenuViewModel MainMenu { get; }

        public TitleBar.ITitleBarViewModel TitleBar { get; }

        public IOverlayViewModel Overlay { get; }

        public object ActivePage
        {
            get => _activePage;
            private set => SetProperty(ref _activePage, value);
        }

        public IAnimation Animation
        {
            get => _animation;
            private set => SetProperty(ref _animation, value);
        }

        public AnimationType AnimationType
        {
            get => _animationType;
            private set => SetProperty(ref _animationType, value);
        }

        public IObservable<System.Reactive.Unit> Shutdown()
        {
            // Hands the currently shown page to the adapter's shutdown.
            return _adapter.Shutdown(ActivePage);
        }

        private sealed class DefaultAnimation : IAnimation
        {
            public static readonly IAnimation Instance = new DefaultAnimation
            {
                Duration = 0.25,
                EasingAmplitude = 1,
                Direction = Direction.Left
            };

            public double Duration { get; private set; }

            public double EasingAmplitude { get; private set; }

            public Direction Direction { get; private set; }
        }
    }
}

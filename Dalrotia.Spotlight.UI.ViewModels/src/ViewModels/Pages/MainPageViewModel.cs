using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Messaging;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu;
using DryIocAttributes;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
	#region Header

	[ExportEx(typeof(IViewPresenter))]
	[ExportEx]
	public class MainPageViewModel : ViewModel, IViewPresenter
	{
		private InvokeOnceAsyncCommand _getPrimeCommand;
		public ICommand GetPrimeCommand => InvokeOnceAsyncCommand.GetOrCreate(ref _getPrimeCommand, _taskRunner,
			() => _appCommands.DispatchAsync("ShowPrimePageCommand"));

		#endregion Header

		#region Constructors

		public MainPageViewModel(IMainNavigation mainNavigation,
					IMainMenuViewModel mainMenu,
					IViewResolver viewResolver,
					IAppCommandsDispatcher appCommands,
					ITaskRunner taskRunner)
		{
			_mainNavigation = mainNavigation;
			_viewResolver = viewResolver;
			_mainMenu = mainMenu;

			_appCommands = appCommands;
			_taskRunner = taskRunner;

			// The registrations target Messenger.Default with this instance as recipient. No
			// unregister appears in this class.
			Messenger.Default.Register<TileProgressMessage>(this, OnSmartScanProgress);
			Messenger.Default.Register<TileNotificationMessage>(this, OnNotificationMessage);

			// Panel changes that come from the main menu always use the longer, low-amplitude
			// animation constants rather than the 0.25 s / 1.0 defaults.
			_mainMenu.NewContentSet += (viewKey, animationType, direction) =>
				SetContentView(viewKey, animationType, direction, AfterPanelListAnimationDuration, AfterPanelListEasingAmplitude);
		}

		#endregion Constructors

		#region Public methods

		/// <summary>
		/// Shutdown of this page is deferred until the current content view model reports
		/// HidingComplete. Only then does the base shutdown run.
		/// </summary>
		public override void OnShutdown()
		{
			var oldViewModel = _viewResolver.GetViewModelByView(_currentViewKey);
			if (oldViewModel == null)
			{
				base.OnShutdown();
			}
			else
			{
				HidingCompleteHandler handler = null;
				// The handler detaches itself before the base shutdown runs, so a second
				// HidingComplete cannot repeat the shutdown.
				handler = (n, o) =>
				{
					oldViewModel.HidingComplete -= handler;
					base.OnShutdown();
				};

				oldViewModel.HidingComplete += handler;
				oldViewModel.OnShutdown();
			}
		}

		private void OnSmartScanProgress(TileProgressMessage msg)
		{
			// A null message is ignored. The notification handler below does not guard against
			// null.
			if (msg == null)
			{
				return;
			}

			var menuItem = _mainMenu.FindItem(msg.ProxyViewKey);
			menuItem?.UpdateProgress(msg.Progress, msg.Cancelled);
		}

		private void OnNotificationMessage(TileNotificationMessage msg)
		{
			var menuItem = _mainMenu.FindItem(msg.ProxyViewKey);
			if (menuItem == null)
			{
				return;
			}

			menuItem.ShowNotification = msg.ShowNotification;
		}

		public void SelectTab(Category page)
		{
			_mainMenu.SelectTab(page);
		}

		public void SetCategory(Category page)
		{
			SelectTab(page);
		}

		/// <summary>
		/// Sets view and viewmodel (page area). Call it with animation == null to set the view without animation
		/// </summary>
		/// <typeparam name="T">Type of the View model presenting this view</typeparam>
		/// <param name="animation"> Custom animation. If null - no animation</param>
		/// <returns>Sample usage: var library = presenter.SetActiveView<LibraryPageViewModel>();</returns>
		/// 
		public T SetActiveView<T>(IAnimation animation = null) where T : class, IViewModel
		{
			return SetContentView<T>(animation);
		}

		/// <summary>
		/// Sets view and viewmodel (page area). Goes through animation setup - HideStartingPageHandler once
		/// so the animation can be easily customized with data from internal viewmodels (see HomePageViewModel)
		/// Call it with animation == null to set the view without animation!!!
		/// </summary>
		/// <param name="viewKey">view key</param>
		/// <returns>View Model. Call Cast<> to get the exact type</returns>
		/// Sample usage: var library = presenter.SetActiveView(this.GetViewKey<LibraryPageViewModel>() as LibraryPageViewModel;
		public Common.Interfaces.IViewModelEvents SetActiveView(string viewKey)
		{
			return SetContentView(viewKey);
		}

		/// <summary>
		/// Router-parent-child version of SetActiveView
		/// Sets view and viewmodel (page area). The ViewModel (should implement IStandaloneProxyViewModel)
		/// is typically a page coordinator or part of an extension. The visibility group listens for its changes
		/// and sets the actual view model when necessary
		/// </summary>
		/// <typeparam name="T">Type of the View model presenting this view</typeparam>
		/// <param name="parentType">type of the parent viewmodel</param>
		/// <param name="animation">custom animation. If null - no animation</param>
		/// <returns></returns>
		public T SetActiveView<T>(System.Type parentType, IAnimation animation = null) where T : class, IViewModel
		{
			// The proxy's active page is set first, then the parent is shown. When the parent
			// becomes visible, its proxy already points at T.
			string parentViewKey = _viewResolver.GetViewKey(parentType);
			T model = SetActiveProxyView<T>(parentViewKey);
			SetActiveView(parentViewKey);

			return model;
		}

		#endregion Public methods

		#region Private methods

		/// <summary>
		/// Sets view and viewmodel (page area). Call it with animation == null to set the view without animation
		/// </summary>
		/// <typeparam name="T">Type of the View model presenting this view</typeparam>
		/// <param name="animation">custom animation. If null - no animation</param>
		/// <returns>Sample usage: var library = presenter.SetActiveView<LibraryPageViewModel>(AnimationType.Direct);</returns>
		private T SetContentView<T>(IAnimation animation) where T : class, IViewModel
		{
			if (animation != null)
			{
				return SetContentView<T>(
					AnimationType.Flip,
					animation.Direction,
					animation.Duration,
					animation.EasingAmplitude);
			}
			// The no-animation path still passes a Direct transition with the default 0.25 s
			// duration and amplitude 1.0.
			return SetContentView<T>(AnimationType.Direct, Direction.Right, 0.25, 1.0);
		}

		private T SetContentView<T>(AnimationType animationType = AnimationType.Direct,
			Direction transitionDirection = Direction.Right,
			double duration = 0.25, double easingAmplitude = 1.0)
			where T : class, IViewModel
		{
			var viewKey = _viewResolver.GetViewKey<T>();
			return SetContentView(viewKey, animationType, transitionDirection, duration, easingAmplitude) as T;
		}

		private Common.Interfaces.IViewModelEvents SetContentView(string viewKey, AnimationType animationType = AnimationType.Direct,
			Direction transitionDirection = Direction.Right,
			double duration = 0.25, double easingAmplitude = 1.0)
		{
			// Navigation may substitute a different key for the requested one. The returned key is
			// the one resolved and shown from here on.
			string currentViewKey = _mainNavigation.OnChangingView(viewKey);

			var viewModel = _viewResolver.GetViewModelByView(currentViewKey);
			if (viewModel == null)
			{
				// If no view model is registered for the key, nothing is shown and null is
				// returned. Callers of the generic overloads then receive null.
				return null;
			}

			var newView = _viewResolver.GetView(currentViewKey);
			// Selecting the view already on screen is a no-op. The hide/show cycle runs only for a
			// new view, or on first display.
			if (ContentView == null || (newView != ContentView))
			{
				PanelAnimationInfo = new PanelAnimationInfo
				{
					AnimationType = ContentView == null ? AnimationType.None : animationType,
					Duration = duration,
					EasingAmplitude = easingAmplitude,
					TransitionDirection = transitionDirection
				};

				// Ask a hiding viewmodel to free all resources

				Common.Interfaces.IViewModelEvents hidingViewModel = null;
				if ((hidingViewModel = GetHidingViewModel()) != null)
				{
					// The new view is shown only after the old view model signals HidingComplete.
					// Its hide animation or cleanup therefore finishes first.
					hidingViewModel.HidingComplete += HidingComplete;
					hidingViewModel.OnStartHidingView(viewModel);
				}
				else
				{
					// With nothing to hide, the show step runs synchronously and o is null.
					HidingComplete(viewModel, null);
				}
			}

			// The view model may be returned before it is actually shown, while the hide is still
			// pending.
			return viewModel;

			void HidingComplete(Common.Interfaces.IViewModelEvents n, Common.Interfaces.IViewModelEvents o)
			{
				if (o != null)
				{
					o.HidingComplete -= HidingComplete;
				}

				Common.Interfaces.IViewModelEvents shownViewModel = n;

				// OnShowView is called before Content and ContentView switch. OnViewIsShown is
				// called after PageContent is re-raised.
				n.OnShowView(o);
				_currentViewKey = currentViewKey;
				Content = shownViewModel;
				ContentView = newView;
				RaisePropertyChanged(nameof(PageContent));
				shownViewModel.OnViewIsShown();
			}
		}

		private Common.Interfaces.IViewModelEvents GetHidingViewModel()
		{
			Common.Interfaces.IViewModelEvents model = Content;
			if (ContentView != null)
			{
				// The hiding view model is looked up by the current view's type name. This relies
				// on view keys matching view class names.
				model = _viewResolver.GetViewModelByView(ContentView.GetType().Name);
			}
			return model;
		}

		private T SetActiveProxyView<T>(string viewKey) where T : class, IViewModel
		{
			// Standalone proxy viewmodel: it's to be stored in the proxy model
			if (_viewResolver.GetViewModelByView(viewKey) is ProxyViewModel proxyModel)
			{
				proxyModel.SetActivePage<T>();
				return proxyModel.ActivePage as T;
			}
			return null;
		}
		#endregion Private methods

		#region Binding properties

		public object ContentView
		{
			get { return _contentView; }
			private set { SetProperty(ref _contentView, value); }
		}

		/// <summary>
		/// The content viewmodel
		/// </summary>
		public Common.Interfaces.IViewModelEvents Content
		{
			get { return _content; }
			private set { SetProperty(ref _content, value); }
		}

		/// <summary>
		/// The rendered content
		/// </summary>
		public object PageContent => ContentView ?? Content;

		public PanelAnimationInfo PanelAnimationInfo
		{
			get { return _panelAnimationInfo; }
			set
			{
				_panelAnimationInfo = value;
				RaisePropertyChanged(nameof(PanelAnimationInfo));
			}
		}

		public IMainMenuViewModel MainMenu => _mainMenu;

		#endregion Binding properties

		#region Private data

		private const double AfterPanelListAnimationDuration = 0.4;
		private const double AfterPanelListEasingAmplitude = 0.15;

		private readonly IMainNavigation _mainNavigation;
		private readonly IViewResolver _viewResolver;
		private readonly IMainMenuViewModel _mainMenu;
		private readonly IAppCommandsDispatcher _appCommands;
		private readonly ITaskRunner _taskRunner;

		private object _contentView;
		private Common.Interfaces.IViewModelEvents _content;
		private PanelAnimationInfo _panelAnimationInfo = null;
		private string _currentViewKey;

		#endregion Private data
	}
}

/*
 * Runs an upsell purchase flow inside the application window and lets callers await its outcome.
 * RunAsync closes open modal dialogs, asks the flow regulator for the Upsell slot, and stores one
 * TaskCompletionSource in _flowTaskCompletionSource, so concurrent callers share a single task. It
 * then shows the plans page, pushes _closeStrategy onto the main window and subscribes to
 * window-closing events before raising Started. The flow ends when Terminate runs, whether it is
 * called directly, triggered by the plans page Closing event, or reached from a window close
 * published by _closeStrategy when no trial is shown. Terminate undoes the setup, raises
 * Finishing, hides the view and completes the task with the recorded result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Windows;
using Dalrotia.Spotlight.Core.Ui.Windows.MainWindow;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.CloseStrategies;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;

using DryIoc;
using DryIocAttributes;

using Prism.Events;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing
{
    [ExportEx(typeof(IEmbeddedBrowserStrategy))]
    internal class EmbeddedBrowserStrategy : IEmbeddedBrowserStrategy
    {
        private readonly Lazy<IViewPresenter> _viewPresenter;
        private readonly IUserEngagementFlowRegulator _flowRegulator;
        private readonly Lazy<IPlansPageViewModel> _plansPageViewModel;
        private readonly IUrlFactory _urlFactory;
        private readonly IModalDialogService _modalDialogService;
        private readonly IMainWindowModel _mainWindowModel;
        private readonly IWindowCloseStrategy _closeStrategy;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Non-null only while a flow is running. It is swapped atomically so that one caller
        /// starts the flow and one Terminate completes it.
        /// </summary>
        private TaskCompletionSource<PurchaseFlowResult> _flowTaskCompletionSource;
        /// <summary>
        /// Result handed to awaiting callers. OnLicenseChanged sets it to LicenseUpdated and
        /// Terminate resets it to None after each completion, so a license change at any point
        /// before completion makes the next completed flow report LicenseUpdated.
        /// </summary>
        private PurchaseFlowResult _currentResult;
        private SubscriptionToken _subscriptionToken;

        private IViewPresenter ViewPresenter => _viewPresenter.Value;
        private IPlansPageViewModel PlansPageViewModel => _plansPageViewModel.Value;

        public event EventHandler<EmbeddedUpsellFlowStartedEventArgs> Started;
        public event EventHandler Finishing;

        public EmbeddedBrowserStrategy(
            Lazy<IViewPresenter> viewPresenter,
            IUserEngagementFlowRegulator flowRegulator,
            Lazy<IPlansPageViewModel> plansPageViewModel,
            IUrlFactory urlFactory,
            ILicenseServiceClient licenseServiceClient,
            IModalDialogService modalDialogService,
            IMainWindowModel mainWindowModel,
            IEventAggregator eventAggregator,
            IFactory<CancelWindowCloseStrategy> closeStrategyFactory)
        {
            _viewPresenter = viewPresenter;
            _flowRegulator = flowRegulator;
            _urlFactory = urlFactory;
            _modalDialogService = modalDialogService;
            _mainWindowModel = mainWindowModel;
            _eventAggregator = eventAggregator;
            _closeStrategy = closeStrategyFactory.Create();

            licenseServiceClient.LicenseChanged += OnLicenseChanged;

            // Wraps the injected lazy so that the first access also subscribes
            // OnCloseActionTriggered to the page's Closing event. Lazy runs this factory once, so
            // the handler is attached only once.
            _plansPageViewModel = new Lazy<IPlansPageViewModel>(() =>
            {
                plansPageViewModel.Value.Closing += OnCloseActionTriggered;

                return plansPageViewModel.Value;
            });
        }

        public async Task<PurchaseFlowResult> RunAsync(UrlParams urlParams)
        {
            var urlDetails = await _urlFactory.CreateAsync(urlParams);

            return await RunAsync(urlDetails);
        }

        public async Task<PurchaseFlowResult> RunAsync(IUrlDetails urlDetails)
        {
            _modalDialogService.CloseAll();

            // If another engagement flow holds the slot, nothing is shown and the caller gets
            // None.
            if (!_flowRegulator.TryEnterFlow(UserEngagementFlow.Upsell))
            {
                return PurchaseFlowResult.None;
            }

            var taskCompletionSource = new TaskCompletionSource<PurchaseFlowResult>();
            // Only the call that finds the field null installs its source and goes on. Any other
            // call gets the already stored source back.
            var flowTaskCompletionSource = Interlocked.CompareExchange(ref _flowTaskCompletionSource, taskCompletionSource, null);

            if (flowTaskCompletionSource != null)
            {
                // A flow is already running, so this caller awaits the same result instead of
                // showing the page again.
                return await flowTaskCompletionSource.Task;
            }

            PlansPageViewModel.SetupUrl(urlDetails);
            PlansPageViewModel.OnShowView();

            // Paired with PopCloseStrategy and Unsubscribe in Terminate, which undo this setup.
            _mainWindowModel.PushCloseStrategy(_closeStrategy);
            _subscriptionToken = _eventAggregator.GetEvent<WindowClosingEvent>().Subscribe(HandleWindowClose);
            Started?.Invoke(this, new EmbeddedUpsellFlowStartedEventArgs(urlDetails.Type));

            // Completes only when Terminate calls SetResult.
            return await taskCompletionSource.Task;
        }

        public void Terminate()
        {
            _mainWindowModel.PopCloseStrategy(_closeStrategy);
            _eventAggregator.GetEvent<WindowClosingEvent>().Unsubscribe(_subscriptionToken);

            var flowTaskCompletionSource = _flowTaskCompletionSource;

            // Continues only for the call that swaps the field from the current source to null.
            // When no flow is running, or another Terminate already won the swap, it returns here.
            if (flowTaskCompletionSource == null ||
                ReferenceEquals(
                    flowTaskCompletionSource,
                    Interlocked.CompareExchange(ref _flowTaskCompletionSource, null, flowTaskCompletionSource)) == false)
            {
                return;
            }

            Finishing?.Invoke(this, EventArgs.Empty);

            PlansPageViewModel.OnStartHidingView(ViewPresenter.Content);

            // Completes every awaiting RunAsync with the recorded result, then resets that result
            // so the next flow starts from None.
            flowTaskCompletionSource.SetResult(_currentResult);
            _currentResult = PurchaseFlowResult.None;

            Interlocked.CompareExchange(ref _flowTaskCompletionSource, null, flowTaskCompletionSource);
            // Releases the Upsell slot taken by TryEnterFlow in RunAsync.
            _flowRegulator.ExitFlow(UserEngagementFlow.Upsell);
        }

        private void HandleWindowClose(WindowClosingEventArgs args)
        {
            // Closing events published by any other close strategy are ignored.
            if (ReferenceEquals(args.Publisher, _closeStrategy) == false)
            {
                return;
            }

            // When the plans page shows a trial offer instead, the flow stays open. Otherwise it
            // ends.
            if (_plansPageViewModel.Value.TryToShowTrial() == false)
            {
                Terminate();
            }
        }

        private void OnCloseActionTriggered(object sender, EventArgs e)
        {
            Terminate();
        }

        private void OnLicenseChanged(object sender, EventArgs e)
        {
            _currentResult = PurchaseFlowResult.LicenseUpdated;
        }
    }
}

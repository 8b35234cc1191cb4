using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp.Evaluator;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Ncp.Models;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay.ApiHandlers;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Content;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Extensions;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Services.Overlay;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.ViewModels
{
    /// <summary>
    /// One alert message shown over the main window. Its page loads hidden and is shown at the size
    /// it asks for with displayAlert; the overlay closes when the page asks for closeAlert, or when
    /// the timeout strategy ends before the page asked to be displayed.
    /// </summary>
    internal sealed class NcpOverlayViewModel : DisposableViewModel, INcpOverlayViewModel, IMessageContentHost
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpOverlayViewModel>(Component.UserInterface);
        private readonly IMessageProvider _messageProvider;
        private readonly IAlertApiEventSource _alertEvents;
        private readonly IUiThreadDispatcher _dispatcher;

        /// <summary>
        /// The subscriptions of the message shown; a new message replaces them.
        /// </summary>
        private readonly SerialDisposable _messageSubscriptions = new SerialDisposable();

        private IMessageModel _model;
        private bool _isDisplayed;
        private double _width;
        private double _height;

        public NcpOverlayViewModel(IMessageProvider messageProvider, IAlertApiEventSource alertEvents, IUiThreadDispatcher dispatcher)
        {
            _messageProvider = messageProvider;
            _alertEvents = alertEvents;
            _dispatcher = dispatcher;
            AddAnchor(_messageSubscriptions);
        }

        public event EventHandler<ModalDialogResultEventArgs> DialogClosed;

        public DialogDisplayOptions DisplayOptions => DialogDisplayOptions.BlurWindow;

        public bool IsDisplayed
        {
            get => _isDisplayed;
            private set => SetProperty(ref _isDisplayed, value);
        }

        /// <summary>
        /// The width the page asked for; zero until it asked.
        /// </summary>
        public double Width
        {
            get => _width;
            private set => SetProperty(ref _width, value);
        }

        public double Height
        {
            get => _height;
            private set => SetProperty(ref _height, value);
        }

        public async Task<bool> InitializeAsync(MessageId messageId, ITimeoutStrategy timeoutStrategy)
        {
            _messageSubscriptions.Disposable = null;
            IsDisplayed = false;
            Width = 0;
            Height = 0;

            var message = await _messageProvider.GetMessageAsync(messageId);
            if (!message.TryGetValue(out _model))
            {
                _logger.Error("No overlay message to show for {MessageId}", messageId);
                return false;
            }

            IObservable<DisplayAlertRequest> displayRequests = _alertEvents;
            IObservable<ClosingReason> closingRequests = _alertEvents;
            string id = _model.MessageId.Id;

            _messageSubscriptions.Disposable = new CompositeDisposable(
                displayRequests.Subscribe(OnDisplayRequested),
                closingRequests
                    .Where(reason => reason.MessageId == id)
                    .Subscribe(reason => Close(ModalDialogResult.Ok, reason.Reason)),
                timeoutStrategy
                    .TakeUntil(displayRequests)
                    .Subscribe(_ => OnTimeout(id)));

            return true;
        }

        public Task SetupAsync(IWebHost host) => host.AddNativeBridgeAsync(_model.Bridge, _model.BridgeScript);

        public Task ShowContentAsync(IWebHost host)
        {
            host.InterceptRequests(_model.Content);

            string script = NcpEvaluatorSupport.CreateSetMessageIdScript(_model.MessageId.Id, NcpEvaluatorSupport.ContextMainUiOverlay);
            return host.ShowContentAsync(KnownUris.DalrotiaMessageUri, script);
        }

        private void OnDisplayRequested(DisplayAlertRequest request)
        {
            Width = request.Width;
            Height = request.Height;
            IsDisplayed = true;
        }

        private void OnTimeout(string messageId)
        {
            _logger.Warning("The overlay message {MessageId} did not ask to be displayed in time", messageId);
            Close(ModalDialogResult.Cancel, null);
        }

        /// <summary>
        /// Runs on the UI thread, as the dialog host closes the popup.
        /// </summary>
        private void Close(ModalDialogResult result, string reason)
        {
            _messageSubscriptions.Disposable = null;
            _dispatcher.Invoke(() => DialogClosed?.Invoke(this, new ModalDialogResultEventArgs(result, reason)));
        }
    }
}

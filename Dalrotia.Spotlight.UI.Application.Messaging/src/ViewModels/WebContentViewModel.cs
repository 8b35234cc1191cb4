/*
 * Hosts an HTML in-product message in an embedded browser window and turns browser events into
 * message lifecycle events. SetupUrl records the URI. CreateHtmlBridge builds the messaging bridge
 * and keeps it for later JavaScript checks. When a document completes, GetActionTypeAsync decides
 * whether to ignore it or cancel the message; otherwise, after a 3-second delay, the window is
 * sized and positioned and Shown is raised. Commands sent from the page through the bridge's
 * Executed event are forwarded to the notification model. Close requests from the page are parsed
 * into a reason: closing reasons are stored and CloseRequested is raised, while cancelling reasons
 * raise Cancelled. A later OnClosed call reports Closed with the stored reason.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Arguments;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Acp;
    using Dalrotia.Spotlight.Common.Interface.Extensions;
    using Dalrotia.Spotlight.Common.Interface.Notifications;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.Utils.Features;
    using Dalrotia.Spotlight.Core.Enums;
    using Dalrotia.Spotlight.UI.Application.Messaging.Html;
    using Dalrotia.Spotlight.UI.Application.Messaging.Models;
    using Dalrotia.Spotlight.UI.Common;
    using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;
    using Dalrotia.Spotlight.UI.Common.EventArgs;
    using Dalrotia.Spotlight.UI.Common.Interfaces;
    using Dalrotia.Spotlight.UI.Common.Navigation;
    using Dalrotia.Spotlight.UI.Common.Url;
    using Dalrotia.Spotlight.UI.Common.ViewModels;
    using Dalrotia.Spotlight.UI.ViewModels.Helper;
    using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
    using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;
    using DryIoc;
    using DryIocAttributes;
    using Interfaces;
    using JetBrains.Annotations;
    using Prism.Commands;

    [ExportEx]
    [UsedImplicitly]
    internal class WebContentViewModel : HtmlViewModelBase, IWebContentViewModel
    {
        /// <summary>
        /// Bit 1 marks a close and bit 2 a cancel, and higher bits add detail. Worked values:
        /// UserClosing = 1|4 = 5, UserClosingSecondary = 5|32 = 37, ServiceClosing = 2|4 = 6,
        /// LowerPriority = 10, Error = 18; Undefined equals Closed (1) and CancelledDueToFullscreen
        /// equals Cancelled (2).
        /// </summary>
        [Flags]
        public enum HtmlCloseReason
        {
            Closed = 1,
            Undefined = Closed,
            UserClosing = Closed | 4,
            ServiceClosing = Cancelled | 4,
            LowerPriority = Cancelled | 8,
            Error = Cancelled | 16,
            Cancelled = 2,
            CancelledDueToFullscreen = Cancelled,
            UserClosingSecondary = UserClosing | 32,
        }

        /// <summary>
        /// Outcome of inspecting a completed document: do nothing, cancel the message, or reveal
        /// the window.
        /// </summary>
        private enum OnDocumentCompleteActionType
        {
            Ignore,
            Close,
            Show,
        }

        private readonly IWindowPositioner _windowPositioner;
        private readonly INotificationModel _model;
        private readonly IMessageHtmlValidator _messageHtmlValidator;
        private readonly MessagingHtmlEventsHandler _htmlEventsHandler;
        private readonly ITaskRunner _taskRunner;

        private double _width;
        private double _height;
        private double _left;
        private double _top;
        private double _startSlideInPosition;
        private bool _isUriLocalFile;
        /// <summary>
        /// Null until OnCloseHtmlView receives a reason with the Closed bit; OnClosed raises Closed
        /// only when it is set.
        /// </summary>
        private CloseReason? _closeReason;

        public WebContentViewModel(
            IWindowPositioner windowPositioner,
            INotificationModel model,
            IMessageHtmlValidator messageHtmlValidator,
            IInternetConnectionFeed connectionFeed,
            ITaskRunner taskRunner,
            IViewResolver viewResolver) : base(connectionFeed, viewResolver)
        {
            _windowPositioner = windowPositioner;
            _model = model;
            _messageHtmlValidator = messageHtmlValidator;
            _taskRunner = taskRunner;
            _htmlEventsHandler = new MessagingHtmlEventsHandler
            {
                DocumentComplete = OnDocumentComplete
            };
            EventsHandler = _htmlEventsHandler;
            OkCommand = new DelegateCommand(() => OnCloseHtmlView(this, new CloseHtmlViewEventArgs()));
        }

        public event EventHandler<InProductMessageClosedEventArgs> Closed;

        public event EventHandler<InProductMessageEventArgs> Cancelled;

        public event EventHandler CloseRequested;

        public event EventHandler<InProductMessageShownEventArgs> Shown;

        public InProductMessage Message { get; set; }

        /// <summary>
        /// These layout setters raise a change notification on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public double Top
        {
            get => _top;
            set
            {
                _top = value;
                RaisePropertyChanged();
            }
        }

        public double Left
        {
            get => _left;

            set
            {
                _left = value;
                RaisePropertyChanged();
            }
        }

        public double StartSlideInPosition
        {
            get => _startSlideInPosition;
            set
            {
                _startSlideInPosition = value;
                RaisePropertyChanged();
            }
        }

        public double Height
        {
            get => _height;

            set
            {
                _height = value;
                RaisePropertyChanged();
            }
        }

        public double Width
        {
            get => _width;

            set
            {
                _width = value;
                RaisePropertyChanged();
            }
        }

        public void SetupUrl(Uri uri)
        {
            // A local file URI is remembered because ShouldShow returns true for it whatever the
            // base class decides.
            _isUriLocalFile = uri.IsFile;
            SetupUrl(UrlDetails.From(uri));
        }

        public void OnClosed()
        {
            // Nothing is raised unless OnCloseHtmlView has stored a closing reason before, so a
            // window that goes away after only a cancel reports no Closed event.
            if (_closeReason != null)
            {
                Closed?.Invoke(this, new InProductMessageClosedEventArgs(Message, _closeReason.Value));
            }
        }

        public override bool ShouldShow => base.ShouldShow || _isUriLocalFile;

        public override ICommand OkCommand { get; }

        protected IJavaScriptAwareHtmlBridge JavaScriptAwareHtmlBridge { get; set; }

        protected override void OnBeforeUrlSetup(IUrlDetails urlDetails)
        {
            _htmlEventsHandler.ResetNavigationError();
        }

        protected override IHtmlBridge CreateHtmlBridge()
        {
            // The created bridge is also stored in JavaScriptAwareHtmlBridge; GetActionTypeAsync
            // calls it for the JavaScript check, so it must be set by the time a document passes
            // validation.
            return CreateAndPersistJavaScriptAwareHtmlBridge();
        }

        protected override void Attach(IHtmlBridge htmlBridge)
        {
            base.Attach(htmlBridge);

            // Only messaging bridges expose Executed; other bridges get only the base attachment,
            // and Detach mirrors this check to remove the same handler.
            if (htmlBridge is IMessagingHtmlBridge messagingHtmlBridge)
            {
                messagingHtmlBridge.Executed += HtmlBridge_Executed;
            }
        }

        protected override void Detach(IHtmlBridge htmlBridge)
        {
            base.Detach(htmlBridge);

            if (htmlBridge is IMessagingHtmlBridge messagingHtmlBridge)
            {
                messagingHtmlBridge.Executed -= HtmlBridge_Executed;
            }
        }

        protected override void OnCloseHtmlView(object sender, CloseHtmlViewEventArgs args)
        {
            base.OnCloseHtmlView(sender, args);

            // When Info does not parse as an HtmlCloseReason, the request falls back to Closed, so
            // unknown requests close rather than cancel.
            if (!EnumValues.TryParse(args.Info, out HtmlCloseReason reason))
            {
                reason = HtmlCloseReason.Closed;
            }

            // Any value with bit 1 set counts as a close: 5 (UserClosing) closes, while 6
            // (ServiceClosing) or 18 (Error) lack bit 1 and raise Cancelled instead.
            if (reason.HasFlag(HtmlCloseReason.Closed))
            {
                _closeReason = ToCloseReason(reason);
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                Cancelled?.Invoke(this, new InProductMessageEventArgs(Message));
            }
        }

        /// <summary>
        /// Every dependency of the bridge is resolved from the view model container at the moment
        /// the bridge is created.
        /// </summary>
        private IHtmlBridge CreateAndPersistJavaScriptAwareHtmlBridge()
            => JavaScriptAwareHtmlBridge = new MessagingHtmlBridge(
                    ViewModel.Container.Resolve<IAcpClient>(),
                    ViewModel.Container.Resolve<IJavaScriptAvailabilityChecker>(),
                    ViewModel.Container.Resolve<IDefaultBrowserLauncher>(),
                    ViewModel.Container.Resolve<ITranslator>(),
                    ViewModel.Container.Resolve<IInvokeMethodHelper>(),
                    ViewModel.Container.Resolve<ISmartScanResultsPayloadProvider>(),
                    ViewModel.Container.Resolve<IReadOnlyProductFeatureSet>(),
                    ViewModel.Container.Resolve<ISpotlightVersion>());

        private CloseReason ToCloseReason(HtmlCloseReason htmlReason)
        {
            // Only the two user-closing values map to specific reasons; 1 and any other
            // combination with bit 1, such as 1|8 = 9, become Undefined.
            switch (htmlReason)
            {
                case HtmlCloseReason.UserClosing:
                    return CloseReason.UserClosing;

                case HtmlCloseReason.UserClosingSecondary:
                    return CloseReason.UserClosingSecondary;

                default:
                    return CloseReason.Undefined;
            }
        }

        private async void OnDocumentComplete(DocumentCompletedEventArgs args)
        {
            // Turned off as soon as any document completes, before any await and whatever the
            // outcome turns out to be.
            IsConnectivityCheckEnabled = false;

            switch (await GetActionTypeAsync(args))
            {
                case OnDocumentCompleteActionType.Close:
                    Cancelled?.Invoke(this, new InProductMessageEventArgs(Message));
                    break;

                case OnDocumentCompleteActionType.Show:
                    // Currently showing a browser window immediately after its DocumentComplete seems to cause a Task Bar button to flash,
                    // so the best solution at the moment seems to be delaying the showing for a short while
                    await _taskRunner.Delay(TimeSpan.FromSeconds(3), new System.Threading.CancellationToken());

                    // DocumentSize is non-null here because GetActionTypeAsync returns Show only
                    // after checking it, so GetValueOrDefault yields the real size.
                    SetWindowPositionAndSize(args.DocumentSize.GetValueOrDefault());
                    Shown?.Invoke(this, new InProductMessageShownEventArgs(Message, false));
                    break;
            }
        }

        private async Task<OnDocumentCompleteActionType> GetActionTypeAsync(DocumentCompletedEventArgs args)
        {
            // Errors are checked before the host comparison, so a failed navigation cancels the
            // message even when it concerns another host.
            if (args.IsError)
            {
                Logger.Warning("Error while navigating to {Uri}", args.Uri);
                return OnDocumentCompleteActionType.Close;
            }

            // Completions for another host, or without a document size, are ignored and leave the
            // message waiting for a later completion.
            if (!args.Uri.HasSameHostWith(Url) || args.DocumentSize == null)
            {
                return OnDocumentCompleteActionType.Ignore;
            }

            // The remaining checks run in order: presence of a document, HTML validation, then the
            // asynchronous JavaScript probe through the stored bridge; the first failure cancels.
            if (!args.Document.HasDocument)
            {
                Logger.Error("No document from {Uri} was provided", args.Uri);
                return OnDocumentCompleteActionType.Close;
            }

            if (!_messageHtmlValidator.IsValid(args.Document.Document))
            {
                Logger.Error("Document is not a valid IPM from {Uri}", args.Uri);
                return OnDocumentCompleteActionType.Close;
            }

            if (!await JavaScriptAwareHtmlBridge.IsJavascriptAvailableAsync(args.Document.Document))
            {
                Logger.Warning("Javascript is not available for document from {Uri}", args.Uri);
                return OnDocumentCompleteActionType.Close;
            }

            return OnDocumentCompleteActionType.Show;
        }

        private void SetWindowPositionAndSize(Size documentSize)
        {
            // The positioner computes the on-screen point for a window of the document's size, and
            // the window then takes exactly the document's width and height.
            var messageAreaPosition = _windowPositioner.GetMessageAreaPosition(documentSize);

            SetWindowPosition(documentSize, messageAreaPosition);
        }

        private void SetWindowPosition(Size documentSize, Point position)
        {
            Width = documentSize.Width;
            Height = documentSize.Height;
            Top = position.Y;
            Left = position.X;
        }

        /// <summary>
        /// Being async void, this handler has no caller to observe a failure, so the catch keeps a
        /// failing model action from escaping; such failures are only logged.
        /// </summary>
        private async void HtmlBridge_Executed(object sender, ExecutedHtmlEventArgs e)
        {
            try
            {
                await _model.ExecuteAsync(
                    new InProductMessageActionExecutedEventArgs
                    {
                        Command = e.Command,
                        Message = Message,
                        Parameters = e.Parameters
                    });
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "Failed to execute action");
            }
        }

        /// <summary>
        /// Minimal IUrlDetails carrying only the URI; Type and Source keep their default values,
        /// and OverrideSource throws NotSupportedException.
        /// </summary>
        private sealed class UrlDetails : IUrlDetails
        {
            public static IUrlDetails From(Uri uri)
            {
                return new UrlDetails(uri);
            }

            public Uri Uri { get; }

            public UrlType Type { get; }

            public UrlSource Source { get; }

            public void OverrideSource(UrlSource source)
            {
                throw new NotSupportedException();
            }

            private UrlDetails(Uri uri)
            {
                Uri = uri;
            }
        }
    }
}

/*
 * Creates web-content message windows on the UI thread. Create queues the construction of a
 * WebContentView and its WebContentViewModel on the dispatcher, then blocks for up to five seconds
 * waiting for it. Failures while building the window are logged and produce None. The injected
 * services are passed straight into each new view model and view, and every window gets a fresh
 * notification model from the factory.
 */
using System;
using System.Windows.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Application.Messaging.Views;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    [ExportEx]
    internal class WebContentWindowFactory : IMessagingWindowFactory
    {
        /// <summary>
        /// Apart from the UI dispatcher and the logger, these dependencies are only passed on to
        /// the view model and view built in CreateWebContentView.
        /// </summary>
        private readonly IWindowPositioner _windowPositioner;
        private readonly ITaskBarHider _taskBarHider;
        private readonly ITaskRunner _taskRunner;
        private readonly IMessageHtmlValidator _messageHtmlValidator;
        private readonly IInternetConnectionFeed _connectionFeed;
        private readonly IUiThreadDispatcher _uiThreadDispatcher;
        private readonly IViewResolver _viewResolver;
        private readonly IFactory<INotificationModel> _notificationModelFactory;
        private readonly ILogger _logger = LoggerFactory.GetLogger<WebContentWindowFactory>();

        public WebContentWindowFactory(
            IWindowPositioner windowPositioner,
            ITaskBarHider taskBarHider,
            ITaskRunner taskRunner,
            IMessageHtmlValidator messageHtmlValidator,
            IInternetConnectionFeed connectionFeed,
            IUiThreadDispatcher uiThreadDispatcher,
            IViewResolver viewResolver,
            IFactory<INotificationModel> notificationModelFactory)
        {
            _windowPositioner = windowPositioner;
            _taskBarHider = taskBarHider;
            _taskRunner = taskRunner;
            _messageHtmlValidator = messageHtmlValidator;
            _connectionFeed = connectionFeed;
            _uiThreadDispatcher = uiThreadDispatcher;
            _viewResolver = viewResolver;
            _notificationModelFactory = notificationModelFactory;
        }

        public Maybe<IMessageView> Create(InProductMessage message)
        {
            Maybe<IMessageView> mainView = Maybe.None;
            // WPF windows must be created on the UI thread, so construction runs inside the
            // dispatcher delegate, which writes its result into the captured mainView.
            var dispatcherResult = _uiThreadDispatcher.InvokeAsync(() =>
            {
                try
                {
                    mainView = CreateWebContentView();
                }
                catch (Exception e)
                {
                    // A construction exception is logged and mainView stays None, so the caller
                    // receives None instead of an exception.
                    _logger.Error(e, "Could not create web content notification window.");
                }
            }).MatchSome(dispatcherOperation => dispatcherOperation.Wait(TimeSpan.FromSeconds(5)));

            // The value read after the wait. If the wait timed out, this is None unless the
            // delegate had already finished.
            return mainView;
        }
        
        private WebContentView CreateWebContentView()
        {
            // Each call builds a new view model with its own notification model from the factory,
            // so windows share no model state. The task bar hider is given to the view rather than
            // to the view model.
            return new WebContentView(new WebContentViewModel(
                _windowPositioner,
                _notificationModelFactory.Create(),
                _messageHtmlValidator,
                _connectionFeed,
                _taskRunner,
                _viewResolver),
                _taskBarHider
            );
        }
    }
}

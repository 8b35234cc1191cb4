/*
 * Creates the message window for an in-product message when the NCP feature is enabled. On the UI
 * thread it builds a model, a view model from that model and the view, then starts the message on
 * the model. The caller blocks for up to 15 seconds. It gets None when the feature is off, when
 * creation throws, or when the UI work has not finished in time.
 */
using System;
using System.Windows;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Common;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Ncp;
using Dalrotia.Spotlight.Core.Foundation;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Views;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    [ExportEx]
    internal sealed class NcpWindowFactory : IMessagingWindowFactory
    {
        private readonly IUiThreadDispatcher _uiThreadDispatcher;
        private readonly ITaskBarHider _taskBarHider;
        private readonly IFactory<INcpMessageModel> _modelFactory;
        private readonly IFactory<INcpMessageModel, INcpMessageViewModel> _viewModelFactory;
        private readonly IOxygenConfiguration _config;
        private readonly INcpFeature _ncpFeature;
        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpWindowFactory>(Component.Ncp);

        public NcpWindowFactory(IUiThreadDispatcher uiThreadDispatcher, ITaskBarHider taskBarHider,
            IFactory<INcpMessageModel> modelFactory,
            IFactory<INcpMessageModel, INcpMessageViewModel> viewModelFactory, IOxygenConfiguration config, INcpFeature ncpFeature)
        {
            _uiThreadDispatcher = uiThreadDispatcher;
            _taskBarHider = taskBarHider;
            _modelFactory = modelFactory;
            _viewModelFactory = viewModelFactory;
            _config = config;
            _ncpFeature = ncpFeature;
            // Gives the shared Oxygen configuration this factory's NCP logger.
            _config.Logger = _logger;
        }

        public Maybe<IMessageView> Create(InProductMessage message)
        {
            if(!_ncpFeature.IsEnabled())
            {
                return Maybe.None;
            }

            Maybe<IMessageView> mainView = Maybe.None;
            var op = _uiThreadDispatcher.InvokeAsync(() =>
            {
                try
                {
                    mainView = CreateNcpMessageView(message).AsMaybe();
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Could not create NCP message window.");
                }
            });

            // Waits at most 15 seconds, and only when the dispatcher returned an operation;
            // mainView is read after the wait, so it holds the view only if the UI work finished
            // first.
            op.MatchSome(o => o.Wait(TimeSpan.FromSeconds(15))); 
            return mainView;
        }

        private IMessageView CreateNcpMessageView(InProductMessage message)
        {
            var model = _modelFactory.Create();
            var view = new NcpMessageView(_viewModelFactory.Create(model), _taskBarHider);
            // The returned task keeps running, so the view is handed back while the message is
            // still loading; the id comes from the trigger's MtsMessageId parameter, or that
            // parameter's default when absent.
            model.ExecuteMessage(message.Trigger.Parameters.GetValueOrDefault("MtsMessageId"));
            return view;
        }
    }
}

/*
 * Hosts the content of one inbox message in a web host. SetupAsync adds the model's native bridge
 * with the content's bridge script, then runs a script that sets the message id. ShowContentAsync
 * hooks navigation completion, intercepts the host's requests for this content and loads the
 * message URI with a message-id script that also names the inbox context. When navigation first
 * completes, the content is marked rendered and the display is refreshed. The message is then
 * recorded as shown, unless the page already sent that telemetry itself.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp.Evaluator;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Content;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Extensions;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Content
{
    [ExportEx(typeof(IMessageContentViewModel))]
    [Reuse(ReuseType.Transient)]
    internal sealed class MessageContentViewModel : DisposableViewModel, IMessageContentViewModel, IMessageContentHost
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<MessageContentViewModel>();

        private readonly IMessageContentModel _model;
        private bool _isContentRendered;

        public MessageContentViewModel(IMessageContentModel model)
        {
            _model = model;
        }

        public bool IsContentRendered
        {
            get => _isContentRendered;
            private set => SetProperty(ref _isContentRendered, value);
        }

        private IMessageContent Content => _model.Content;

        public async Task SetupAsync(IWebHost host)
        {
            await host.AddNativeBridgeAsync(_model.Bridge, Content.BridgeScript);

            string jsCode = NcpEvaluatorSupport.CreateSetMessageIdScript(Content.MessageId.Id);
            await host.ExecuteScriptAsync(jsCode);
        }

        public Task ShowContentAsync(IWebHost host)
        {
            // Reset so that IsContentRendered stays false until this navigation completes.
            IsContentRendered = false;

            AddAnchor(Disposable.Create(() => host.NavigationCompleted -= HandleNavigationCompleted));

            host.NavigationCompleted += HandleNavigationCompleted;

            host.InterceptRequests(Content);

            string jsCode = NcpEvaluatorSupport.CreateSetMessageIdScript(Content.MessageId.Id, NcpEvaluatorSupport.ContextInbox);
            return host.ShowContentAsync(KnownUris.DalrotiaMessageUri, new[] { jsCode });

            // The handler is async void to fit the event signature, so its exceptions cannot reach
            // the caller; they are caught and logged here instead.
            async void HandleNavigationCompleted(object s, EventArgs e)
            {
                // Unsubscribe first so we don't retrigger view tracking.
                host.NavigationCompleted -= HandleNavigationCompleted;

                try
                {
                    IsContentRendered = true;

                    // Reload content to make sure that display mode switches from loading to content.
                    host.RefreshDisplay();

                    bool sentTelemetry = await host.SendsTelemetryViaMessageShownProductApi();
                    if (!sentTelemetry)
                    {
                        // The model records the view only when the page did not report it through
                        // the message-shown product API, so a view is not reported by both.
                        _model.TrackShown();
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Exception occurred when handling navigation completed");
                }
            }
        }
    }
}

/*
 * Shows in-product messages as windows and keeps a message-to-window map of those on screen. Each
 * DisplayMessages pass fetches the current messages, closes and cancels windows whose message
 * disappeared, and shows new ones, except in fullscreen when none is high priority, where the new
 * ones are cancelled instead. The notification service's Updated event triggers further passes,
 * view-model events report shown, closed and cancelled back to the service, and whenever no
 * message is active a 20-minute timer is armed whose expiry raises AllWindowsClosed once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Functional.Side;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Application.Messaging.Arguments;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    [ExportEx(typeof(IMessagingLogic))]
    public class MessagingLogic : IMessagingLogic
    {
        private readonly INotificationServiceClient _notificationServiceClient;
        private readonly IMessagingWindowFactory _messagingWindowFactory;
        private readonly IUrlExtractor _urlExtractor;
        private readonly IFullscreenDetector _fullscreenDetector;
        private readonly IMessageProvider _messageProvider;
        private readonly IUiThreadDispatcher _uiThreadDispatcher;
        private readonly IProcessStarter _processStarter;
        private readonly ITaskRunner _taskRunner;
        private readonly IScheduler _scheduler;
        private readonly ILogger _logger = LoggerFactory.GetLogger<MessagingLogic>();
        /// <summary>
        /// Keyed by the message itself, so InProductMessage equality decides which messages count
        /// as new or obsolete; guarded by _activeMessagesLock.
        /// </summary>
        private readonly Dictionary<InProductMessage, IMessageView> _activeMessages = new();
        private readonly object _activeMessagesLock = new();
        /// <summary>
        /// Holds at most one pending shutdown timer: assigning a new disposable disposes the
        /// previous one, and assigning null cancels it.
        /// </summary>
        private readonly SerialDisposable _scheduledShutdown = new();
        /// <summary>
        /// 0 while running, 1 after Shutdown has run; switched with Interlocked so shutdown happens
        /// once.
        /// </summary>
        private int _isShutDown;

        public MessagingLogic(
            INotificationServiceClient notificationServiceClient,
            IMessagingWindowFactory messagingWindowFactory,
            IUrlExtractor urlExtractor,
            IFullscreenDetector fullscreenDetector,
            IMessageProvider messageProvider,
            IUiThreadDispatcher uiThreadDispatcher,
            IProcessStarter processStarter,
            ITaskRunner taskRunner,
            IScheduler scheduler)
        {
            _notificationServiceClient = notificationServiceClient;
            _messagingWindowFactory = messagingWindowFactory;
            _urlExtractor = urlExtractor;
            _fullscreenDetector = fullscreenDetector;
            _messageProvider = messageProvider;
            _uiThreadDispatcher = uiThreadDispatcher;
            _processStarter = processStarter;
            // This handler is removed again in Shutdown, which stops further passes after
            // shutdown.
            _notificationServiceClient.Updated += OnNotificationUpdated;
            _taskRunner = taskRunner;
            _scheduler = scheduler;
        }

        /// <summary>
        /// Returns true when the provider yielded a collection, even an empty one, and false when
        /// it yielded none; in both cases a shutdown is scheduled if nothing remains on screen.
        /// </summary>
        public bool DisplayMessages()
        {
            var result = _messageProvider.GetMessages().Match(
                messages =>
                {
                    DisplayMessages(messages);
                    return true;
                },
                () => false);

            if (!HasActiveMessages())
            {
                ScheduleShutdown();
            }

            return result;
        }

        public event EventHandler<EventArgs>? AllWindowsClosed;

        private static Maybe<System.Windows.Application> CurrentApplication => System.Windows.Application.Current.AsMaybe();

        private void DisplayMessages(MessageCollection messages)
        {
            // Both are assigned inside the dispatcher callback and read after Invoke returns.
            List<InProductMessage> messagesToSendCancel = new List<InProductMessage>();
            Dictionary<InProductMessage, IMessageView> messagesToClose = new Dictionary<InProductMessage, IMessageView>();

            // Diffing and showing happen on the UI thread under the lock, so two concurrent passes
            // cannot both show the same message. Service calls for cancel and close are made after
            // the lock is released.
            _uiThreadDispatcher.Invoke(() =>
            {
            lock (_activeMessagesLock)
            {
                messagesToClose = RemoveObsoleteMessages(messages);
                var newMessages = GetNewMessages(messages);

                // One high-priority new message lets all new messages through: in fullscreen,
                // {normal A, high B} shows both, while {normal A} alone sends a cancel for A and
                // shows nothing.
                if (_fullscreenDetector.IsFullScreen() && !IsAnyMessageWithHighPriority(newMessages))
                {
                    _logger.Information("User is in fullscreen mode. New messages will not be displayed.");
                    // Cancelled messages are not added to _activeMessages, so if the provider
                    // returns them again they count as new on the next pass.
                    messagesToSendCancel = new List<InProductMessage>(newMessages);
                }
                else
                {
                    newMessages.ForEach(ShowMessage);
                    messagesToSendCancel = new List<InProductMessage>();
                }
            }
            });

            messagesToSendCancel.ForEach(SendCancelResponse);

            // Obsolete messages were already removed from _activeMessages, so each window is
            // closed and its message cancelled without touching the map again.
            messagesToClose.ForEach(item =>
            {
                CloseMessage(item.Value);
                SendCancelResponse(item.Key);
            });
        }

        /// <summary>
        /// Reads _activeMessages without locking; DisplayMessages calls it while holding
        /// _activeMessagesLock.
        /// </summary>
        private IReadOnlyCollection<InProductMessage> GetNewMessages(MessageCollection messages)
        {
            return messages.Where(message => !_activeMessages.ContainsKey(message)).ToList();
        }

        private Dictionary<InProductMessage, IMessageView> RemoveObsoleteMessages(MessageCollection messages)
        {
            // ToDictionary materializes the matches before the removals below, so _activeMessages
            // is not changed while it is being enumerated.
            var messagesToClose =
                _activeMessages
                    .Where(message => !messages.Contains(message.Key))
                    .ToDictionary(entry => entry.Key, entry => entry.Value);

            messagesToClose.ForEach(item => _activeMessages.Remove(item.Key));

            return messagesToClose;
        }

        private static bool IsAnyMessageWithHighPriority(IEnumerable<InProductMessage> messages)
        {
            return messages.Any(IsHighPriorityMessage);
        }

        private static bool IsHighPriorityMessage(InProductMessage message)
        {
            return message.Priority == Priority.High;
        }

        /// <summary>
        /// BuiltIn and Ncp messages need no URL; any other source needs one from the URL extractor,
        /// and if none is found the message is only logged, is not tracked and gets no cancel.
        /// </summary>
        private void ShowMessage(InProductMessage message)
        {
            switch (message.ContentSource)
            {
                case ContentSource.BuiltIn:
                case ContentSource.Ncp:
                    ShowMessageWindow(message);
                    break;
                default:
                    _urlExtractor.GetUri(message).Match(
                        uri => ShowMessageWindow(message, uri),
                        () =>
                        {
                            _logger.Warning("Failed to get url for message {Message}.", message);
                        });
                    break;
            }
        }

        private void ShowMessageWindow(InProductMessage message, Uri? uri = null)
        {
            // If the factory yields no window nothing happens; the view-model setup runs on the
            // window's own dispatcher.
            _messagingWindowFactory.Create(message).MatchSome(window =>
            {
                window.Dispatcher.Invoke(() =>
                {
                    // The specific interfaces must come first: web and NCP view models are passed
                    // on as IMessagingViewModel, so they would otherwise match the last case and
                    // skip SetupUrl. Only the builtin case reports Shown directly.
                    switch (window.DataContext)
                    {
                        case IWebContentViewModel viewModel:
                            _logger.Information("Showing web content message {Message}.", message);
                            viewModel.SetupUrl(uri);
                            InitializeWindowContent(message, window, viewModel);
                            break;
                        case INcpMessageViewModel viewModel:
                            _logger.Information("Showing NCP message {Message}.", message);
                            InitializeWindowContent(message, window, viewModel);
                            break;
                        case IMessagingViewModel viewModel:
                            _logger.Information("Showing builtin content message {Message}.", message);
                            InitializeWindowContent(message, window, viewModel);
                            HandleIpmShown(message);
                            break;
                        default:
                            _logger.Warning("Window data context is not an IMessagingViewModel. Window will not be opened!");
                            // Returning here skips AddMessage, so a window with an unknown data
                            // context is never tracked.
                            return;
                    }

                    AddMessage(message, window);
                });
            });
        }

        private void InitializeWindowContent(InProductMessage message, IMessageView window, IMessagingViewModel viewModel)
        {
            // Handlers are attached before OnShowView and Show, so events raised while the view
            // opens reach this class.
            viewModel.Shown += ViewModel_Shown;
            viewModel.Closed += ViewModel_Closed;
            viewModel.Cancelled += ViewModel_Cancelled;
            viewModel.Message = message;
            viewModel.OnShowView(null);
            window.Show();
        }

        private void ViewModel_Shown(object? sender, InProductMessageShownEventArgs e)
        {
            HandleIpmShown(e.Message, e.SuppressTelemetry);
        }

        private void ViewModel_Closed(object? sender, InProductMessageClosedEventArgs e)
        {
            HandleIpmClosed(
                e.Message,
                "closed",
                () => SendCloseResponse(e.Message, e.CloseReason));
        }

        private void ViewModel_Cancelled(object? sender, InProductMessageEventArgs e)
        {
            HandleIpmClosed(
                e.Message,
                "cancelled",
                () => SendCancelResponse(e.Message));
        }

        /// <summary>
        /// Any message other than NCP also starts the main UI in the background; the service is
        /// notified on a thread-pool thread so the caller does not wait for it.
        /// </summary>
        private void HandleIpmShown(InProductMessage message, bool suppressTelemetry = false)
        {
            _logger.Information("Message shown {Message}.", message);

            if (message.ContentSource != ContentSource.Ncp)
            {
                PreloadMainUi();
            }

            _taskRunner.StartOnThreadPoolThread(() =>
            {
                _notificationServiceClient.HandleShown(new InProductMessageShownArgs { Message = message, SuppressTelemetry = suppressTelemetry });
            });
        }

        private void PreloadMainUi()
        {
            try
            {
                _logger.Debug("Preloading Main UI");
                // Errors are caught and logged so a failed start does not stop the message from
                // being handled.
                _processStarter.StartAndForgetSigned(ProductDefinitions.MainUiPath, $"/{CommandLineActionId.Activate}");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to preload {MainUiPath}",ProductDefinitions.MainUiPath);
            }
        }

        /// <summary>
        /// The message is removed before the response is sent and before the active count is
        /// checked, so closing the last window arms the shutdown timer.
        /// </summary>
        private void HandleIpmClosed(InProductMessage message, string actionText, Action responseAction)
        {
            _logger.Information("Message {ActionText}: {Message}.", actionText, message);
            RemoveMessage(message);
            responseAction.Invoke();

            if (!HasActiveMessages())
            {
                ScheduleShutdown();
            }
        }

        private void ScheduleShutdown()
        {
            _logger.Debug("Scheduling shutdown");
            // Runs on the injected scheduler; because the SerialDisposable drops the old timer,
            // every call restarts the full 20 minutes.
            _scheduledShutdown.Disposable = Observable.Timer(TimeSpan.FromMinutes(20), _scheduler)
                .Subscribe(_ =>
                {
                    _logger.Debug("Shutdown timer elapsed. Shutting down");
                    Shutdown();
                });
        }

        private void CancelScheduledShutdown()
        {
            _logger.Debug("Cancelling scheduled shutdown");
            _scheduledShutdown.Disposable = null;
        }

        private static void CloseMessage(IMessageView? messageView)
        {
            messageView?.Dispatcher.Invoke(() =>
            {
                // The forced flag is set before Close is called.
                if (messageView.DataContext is IOnlyCtaClosable closableView)
                {
                    closableView.IsCloseForced = true;
                }

                messageView.Close();
            });
        }

        private void AddMessage(InProductMessage message, IMessageView window)
        {
            // Dictionary.Add throws if the message is already present; it takes no lock of its
            // own.
            _activeMessages.Add(message, window);
            // A newly shown window stops any pending shutdown.
            CancelScheduledShutdown();

            if (window is not System.Windows.Window newMainWindow)
            {
                return;
            }

            // The first tracked WPF window becomes the application's main window only when none is
            // set yet.
            CurrentApplication
                .Where(currentApplication => currentApplication.MainWindow == null)
                .MatchSome(currentApplication =>
                {
                    currentApplication.MainWindow = newMainWindow;
                    _logger.Debug("Changing current main window to {New}", newMainWindow.GetType());
                });
        }

        private void RemoveMessage(InProductMessage message)
        {
            System.Windows.Window? newMainWindow;

            lock (_activeMessagesLock)
            {
                _activeMessages.Remove(message);
                // On an empty map FirstOrDefault returns a pair with a null Value, so the method
                // returns and the main window is left unchanged; otherwise the first remaining
                // window in enumeration order becomes the main window.
                newMainWindow = (_activeMessages.FirstOrDefault().Value as System.Windows.Window);
            }

            if (newMainWindow == null)
            {
                return;
            }

            CurrentApplication.MatchSome(currentApplication =>
            {
                var oldMainWindow = currentApplication.MainWindow;
                _logger.Debug("Changing current main window {Current} to {New}", oldMainWindow?.GetType(), newMainWindow.GetType());
                currentApplication.MainWindow = newMainWindow;
            });
        }

        private void SendCloseResponse(InProductMessage message, CloseReason reason)
        {
            // Service failures are logged, not thrown, so closing a window always completes.
            InvokeSafely(() =>
            {
                _notificationServiceClient.HandleClosed(new InProductMessageClosedArgs { CloseReason = reason, Message = message });
            }, "HandleClosed");
        }

        private void SendCancelResponse(InProductMessage message)
        {
            InvokeSafely(() =>
            {
                _notificationServiceClient.HandleCancelled(new InProductMessageArgs { Message = message });
            }, "HandleCancelled");
        }

        private void Shutdown()
        {
            // Only the caller that changes the flag from 0 to 1 continues; later timer ticks or
            // calls return here.
            if (Interlocked.CompareExchange(ref _isShutDown, 1, 0) == 1)
            {
                return;
            }

            _logger.Debug("Shutting down {StackTrace}", Environment.StackTrace);
            _notificationServiceClient.Updated -= OnNotificationUpdated;

            // AllWindowsClosed is raised on the UI thread.
            _uiThreadDispatcher.Invoke(() => { AllWindowsClosed?.Invoke(this, EventArgs.Empty); });
        }

        /// <summary>
        /// Each service update re-runs the whole fetch-and-diff pass unless shutdown has already
        /// happened.
        /// </summary>
        private void OnNotificationUpdated(object? sender, EventArgs args)
        {
            if (_isShutDown == 1)
            {
                return;
            }

            DisplayMessages();
        }

        private bool HasActiveMessages()
        {
            lock (_activeMessagesLock)
            {
                return _activeMessages.Any();
            }
        }

        private void InvokeSafely(Action action, string method)
        {
            try
            {
                // Only the exception message is logged, not the stack trace.
                action();
            }
            catch (Exception ex)
            {
                _logger.Warning("{Method} failed in notification service : {Message}", method, ex.Message);
            }
        }
    }
}

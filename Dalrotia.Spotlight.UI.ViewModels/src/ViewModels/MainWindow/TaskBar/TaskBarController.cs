/*
 * Drives the host window's taskbar progress indicator from TileProgressMessage broadcasts. Once
 * RegisterMessageHandlers subscribes to the default Messenger, each message becomes an update
 * action that runs on the UI thread through the dispatcher. Before the first update, TryInitialize
 * attaches one lazily created TaskbarItemInfo to the host under a retry policy and remembers
 * success. If attaching fails, that update is dropped and the next message tries again.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Shell;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Retries;
using Dalrotia.Spotlight.UI.Common.Messaging;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIocAttributes;
using Serilog;
using Serilog.Events;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.TaskBar
{
    [ExportEx(typeof(ITaskBarController))]
    internal class TaskBarController : ITaskBarController
    {
        private readonly IUiThreadDispatcher _dispatcher;
        private readonly IRetryPolicyFactory _retryPolicyFactory;
        private readonly Window _host;
        /// <summary>
        /// Set only after the TaskbarItemInfo has been attached to the host; it is read and written
        /// inside dispatcher callbacks.
        /// </summary>
        private bool _isInitialized;

        private readonly ILogger _logger = LoggerFactory.GetLogger<TaskBarController>();
        /// <summary>
        /// One TaskbarItemInfo is shared by the host assignment and every later update, so updates
        /// change the instance the host holds.
        /// </summary>
        private readonly Lazy<TaskbarItemInfo> _taskBarItemInfo = new Lazy<TaskbarItemInfo>();

        public TaskBarController(
            IRetryPolicyFactory retryPolicyFactory,
            IUiThreadDispatcher dispatcher,
            Window host)
        {
            _retryPolicyFactory = retryPolicyFactory;
            _dispatcher = dispatcher;
            _host = Guard.NotNull(host, nameof(host));
        }

        /// <summary>
        /// No message reaches OnTileProgressMessage until this method is called.
        /// </summary>
        public void RegisterMessageHandlers()
        {
            Messenger.Default.Register<TileProgressMessage>(this, OnTileProgressMessage);
        }

        private void OnTileProgressMessage(TileProgressMessage msg)
        {
            UpdateTaskBarItemInfoSafe(
                taskBarInfo =>
                {
                    // A null message or a negative progress clears the indicator; for example,
                    // Progress -1 sets the state to None.
                    if (msg == null || msg.Progress < 0)
                    {
                        taskBarInfo.ProgressState = TaskbarItemProgressState.None;
                        return;
                    }

                    // A progress of 1 or more counts as finished. The bar is cleared and the
                    // application's main window, rather than _host, is flashed; flash errors are
                    // logged and not rethrown.
                    if (msg.Progress >= 1)
                    {
                        taskBarInfo.ProgressState = TaskbarItemProgressState.None;
                        if (Application.Current?.MainWindow == null)
                        {
                            return;
                        }

                        var handle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                        try
                        {
                            FlashWindowNativeMethods.FlashWindow(handle, false);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex, "Could not flash window in taskbar.");
                        }

                        return;
                    }

                    // Values from 0 up to just below 1 reach this point; for example, 0.4 sets
                    // ProgressValue to 0.4. The state is written only when it differs from the
                    // current one.
                    taskBarInfo.ProgressValue = msg.Progress;
                    if (taskBarInfo.ProgressState != msg.ProgressState)
                    {
                        taskBarInfo.ProgressState = msg.ProgressState;
                    }
                });
        }

        private void UpdateTaskBarItemInfoSafe(Action<TaskbarItemInfo> updateAction)
        {
            // InvokeAsync queues the work, so the update runs later on the UI thread, where WPF
            // lets the TaskbarItemInfo and the host window be modified.
            _dispatcher.InvokeAsync(() =>
            {
                if (TryInitialize())
                {
                    updateAction(_taskBarItemInfo.Value);
                }
            });
        }

        private bool TryInitialize()
        {
            if (_isInitialized)
            {
                return true;
            }

            try
            {
                // The handler receives the attempt number. Below maxAttempts it logs a warning and
                // retries immediately; on the last attempt it logs an error and propagates. With
                // maxAttempts of 3, attempts 1 and 2 retry and attempt 3 throws into the catch
                // below. ValueOr turns a run with no value into false.
                _isInitialized = _retryPolicyFactory.Create(3)
                                             .Handle<Exception>(
                                                 (ex, currentAttempt, maxAttempts) =>
                                                 {
                                                     var logLevel = currentAttempt < maxAttempts
                                                                        ? LogEventLevel.Warning
                                                                        : LogEventLevel.Error;
                                                     _logger.Write(logLevel, ex, "Failed to initialize TaskBarItemInfo");
                                                     return currentAttempt < maxAttempts
                                                                ? ExceptionHandlingOutcome.RetryImmediately
                                                                : ExceptionHandlingOutcome.Propagate;
                                                 })
                                             .Run(() =>
                                             {
                                                 _host.TaskbarItemInfo = _taskBarItemInfo.Value;
                                                 return true;
                                             }).ValueOr(false);
            }
            catch (Exception ex)
            {
                // A failure leaves _isInitialized false, so the next update runs the whole retry
                // sequence again.
                _logger.Error(ex, "Retry policy failed while initializing TaskBarItemInfo");
                return false;
            }

            return _isInitialized;
        }
    }
}

/*
 * Wraps the SDK updater: queries and update starts go through the SDK invoke wrapper, and the
 * updater's status, finish and reboot events are re-raised as this API's events with plugin-side
 * types. The updater is built in the constructor. If that fails, calls throw NotConnectedException
 * until a Connected event yields an instance, and an update already running then is announced once
 * if no status was seen yet.
 */
using System;
using System.Threading;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Update;
using Serilog;
using IUpdater = Dalrotia.EndpointProtection.IUpdater;
using UpdateStatus = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Update.UpdateStatus;
using UpdateResult = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Update.UpdateResult;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal sealed class UpdaterApi : IUpdaterApi
    {
        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        private IUpdater _updater;
        /// <summary>
        /// Starts at 0 and becomes 1 at the first status, finish or reconnect notice; it changes
        /// only through MarkStatusAsUpdated.
        /// </summary>
        private volatile int _statusUpdatedAtLeastOnce;

        private readonly ILogger _logger = LoggerFactory.GetLogger<UpdaterApi>(Component.PluginLegacy);

        public UpdaterApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            _updater = CreateUpdaterInstance().Match(
                   instance => instance,
                   error =>
                   {
                       _epSdkApi.Connected += OnConnected;
                       error.Log(_logger, "Failed to create Updater instance.");
                       return null;
                   });
        }

        public Result<bool, EpSdkError> IsUpdateRunning()
        {
            return _epSdkApi.Invoke(() => UpdaterInstance.IsUpdateRunning());
        }

        public Result<DateTime, EpSdkError> LastSuccessfulUpdate()
        {
            return _epSdkApi.Invoke(() => UpdaterInstance.LastSuccessfulUpdate());
        }

        public Result<bool, EpSdkError> StartUpdate(string downloadServer, bool forceUpdate)
        {
            return _epSdkApi.Invoke(() => UpdaterInstance.StartUpdate(downloadServer, forceUpdate));
        }

        public event EventHandler<Maybe<UpdateStatus>> StatusChanged;
        public event EventHandler<UpdateResult> UpdateFinished;
        public event EventHandler RebootNeeded;

        private void OnConnected(object sender, EventArgs e)
        {
            var updater = CreateUpdaterInstance().Match(
                instance =>
                {
                    _epSdkApi.Connected -= OnConnected;
                    return instance;
                },
                error =>
                {
                    _logger.Error("Failed to create Updater instance");
                    return null;
                });

            // On failure the handler remains subscribed and _updater stays null, so the next
            // Connected event tries again.
            if (updater == null)
            {
                return;
            }

            _updater = updater;

            // Announces an update that was already running, with Maybe.None because no step counts
            // are known. It fires only if nothing was reported before; the && short-circuit means
            // the flag is set only when an update is actually running.
            if (updater.IsUpdateRunning() && MarkStatusAsUpdated())
            {
                StatusChanged?.Invoke(sender, Maybe.None);
            }
        }

        private Result<IUpdater, EpSdkError> CreateUpdaterInstance()
        {
            return _epSdkApi.Invoke<IUpdater>(() =>
            {
                var updater = new Dalrotia.EndpointProtection.Updater((EppClient)_epSdkClient);
                // Handlers are attached before the instance is returned, so its events reach
                // subscribers from creation on, whether it is built in the constructor or after a
                // reconnect.
                updater.StatusChanged += OnStatusChanged;
                updater.UpdateFinished += OnUpdateFinished;
                updater.RebootNeeded += (sender, args) => RebootNeeded?.Invoke(sender, args);
                return updater;
            });
        }

        private void OnStatusChanged(object sender, Dalrotia.EndpointProtection.UpdateStatus args)
        {
            MarkStatusAsUpdated();
            StatusChanged?.Invoke(sender, ToUpdateStatus(args));
        }

        private void OnUpdateFinished(object sender, Dalrotia.EndpointProtection.UpdateResult args)
        {
            MarkStatusAsUpdated();
            UpdateFinished?.Invoke(sender, (UpdateResult)args);
        }

        private bool MarkStatusAsUpdated()
        {
            // Exchange returns the previous value: the first call sees 0 and returns true, and
            // every later call sees 1 and returns false, even under races.
            return Interlocked.Exchange(ref _statusUpdatedAtLeastOnce, 1) == 0;
        }

        private UpdateStatus ToUpdateStatus(Dalrotia.EndpointProtection.UpdateStatus sdkUpdateStatus)
        {
            // Copies only the step counters, for example step 2 of 5.
            return new UpdateStatus { CurrentStep = sdkUpdateStatus.CurrentStep, TotalSteps = sdkUpdateStatus.TotalSteps };
        }

        private IUpdater UpdaterInstance => _updater ?? throw new NotConnectedException();
    }
}

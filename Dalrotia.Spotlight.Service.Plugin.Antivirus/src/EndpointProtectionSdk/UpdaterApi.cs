/*
 * Wraps the SDK updater: it checks whether an update runs and when the last one succeeded, starts
 * updates, and re-raises the updater's status, finish and reboot events. The updater is built in
 * the constructor over the client cast to EppClient. If that fails, each IEpSdkApi.Connected event
 * retries until one succeeds and unsubscribes. The _statusUpdatedAtLeastOnce flag lets a reconnect
 * announce an already running update only while no status has been seen.
 */
using System;
using System.Threading;

using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Logging;

using DryIocAttributes;

using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IUpdaterApi))]
    sealed class UpdaterApi : IUpdaterApi
    {
        private readonly IEpSdkApi _epSdkApi;
        private readonly Lazy<IEpSdkClient> _epSdkClient;
        private IUpdater _updater;
        /// <summary>
        /// Stays 0 until the first status, finish or reconnect announcement; only
        /// MarkStatusAsUpdated flips it to 1.
        /// </summary>
        private volatile int _statusUpdatedAtLeastOnce = 0;
        private readonly ILogger _logger = LoggerFactory.GetLogger<UpdaterApi>(Component.PluginAntivirusService);

        public UpdaterApi(IEpSdkApi epSdkApi, Lazy<IEpSdkClient> epSdkClient)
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

        public event EventHandler<Maybe<UpdateStatus>> StatusChanged;

        public event EventHandler<UpdateResult> UpdateFinished;

        public event EventHandler RebootNeeded;

        private IUpdater UpdaterInstance => _updater ?? throw new NotConnectedException();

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

        private void OnConnected(object sender, EventArgs e)
        {
            var result = CreateUpdaterInstance().Match(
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

            // A failed retry leaves _updater untouched and keeps the Connected subscription for
            // the next attempt.
            if (result == null)
            {
                return;
            }
            _updater = result;
            // If the reconnected updater is already running and nothing has set the flag,
            // subscribers get Maybe.None, which tells them an update is under way without a
            // concrete status. With the flag at 0 the exchange returns 0 and the event fires. On a
            // later reconnect it returns 1 and nothing is raised.
            if (result.IsUpdateRunning() && MarkStatusAsUpdated())
            {
                StatusChanged?.Invoke(sender, Maybe.None);
            }
        }

        private Result<IUpdater, EpSdkError> CreateUpdaterInstance()
        {
            return _epSdkApi.Invoke<IUpdater>(() =>
            {
                var updater = new Updater((EppClient)_epSdkClient.Value);
                updater.StatusChanged += OnStatusChanged;
                updater.UpdateFinished += OnUpdateFinished;
                // Forwarded events keep the updater as sender, while the Maybe.None from
                // OnConnected uses the sender of the Connected event.
                updater.RebootNeeded += (sender, args) => RebootNeeded?.Invoke(sender, args);
                return updater;
            });
        }

        private void OnStatusChanged(object sender, UpdateStatus args)
        {
            MarkStatusAsUpdated();
            StatusChanged?.Invoke(sender, args);
        }

        private void OnUpdateFinished(object sender, UpdateResult args)
        {
            MarkStatusAsUpdated();
            UpdateFinished?.Invoke(sender, args);
        }

        private bool MarkStatusAsUpdated()
        {
            // Exchange sets the flag to 1 and returns the old value, so only the first of any
            // concurrent callers sees true.
            return Interlocked.Exchange(ref _statusUpdatedAtLeastOnce, 1) == 0;
        }
    }
}

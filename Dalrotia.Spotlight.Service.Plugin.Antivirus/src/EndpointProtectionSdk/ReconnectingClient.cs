/*
 * Keeps the endpoint protection SDK client connected and escalates when the connection cannot be
 * restored. StartAsync subscribes to the client's events and then loops on Connect until it is
 * connected, cancelled or stopped; an unexpected disconnect restarts that loop on a thread pool
 * thread. After MaxConnectFailures failures in a row, the first escalation tries to start the
 * Windows service, and later escalations or a failed start hand off to repair. A successful
 * connection resets the failure counter and the service-start flag, then raises Connected.
 */
#nullable enable

using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Monitoring;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Repair;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk;

[ExportEx(typeof(IReconnectingClient)), ExportEx(typeof(IManagedService))]
internal sealed class ReconnectingClient : IReconnectingClient, IAsyncStartStoppable
{
    /// <summary>
    /// This is the number of failed attempts before escalating, and also the upper bound accepted
    /// for the EppReconnectMaxFailure setting.
    /// </summary>
    private const int DefaultMaxConnectionFailures = 120;
    /// <summary>
    /// Both timeout constants are 900 seconds (15 minutes): one is the default when the setting is
    /// absent, the other the cap applied to it.
    /// </summary>
    private const int DefaultServiceRestartTimeoutSeconds = 900;
    private const int MaxServiceRestartTimeoutSeconds = 900;

    private readonly IEndpointProtectionInfo _endpointProtectionInfo;
    private readonly Lazy<IEpSdkClient> _epSdkClient;
    private readonly IEventTracker _eventTracker;
    private readonly IEppService _eppService;
    private readonly IRepairService _repair;
    private readonly IGlobalSettings _settings;
    private readonly ITaskRunner _taskRunner;
    private readonly IClock _clock;
    /// <summary>
    /// Counts consecutive failed Connect calls. It is changed with Interlocked because the retry
    /// loop and the event handlers can run on different threads.
    /// </summary>
    private int _connectionFailedCounter;
    private CancellationToken _cancellationToken;
    private bool _serviceStopping;
    private readonly ILogger _logger = LoggerFactory.GetLogger<ReconnectingClient>(Component.Service);
    private readonly object _serviceStartLock = new();
    /// <summary>
    /// Set on the first escalation of a failure cycle and cleared only by OnConnected, so each
    /// cycle tries a service start at most once.
    /// </summary>
    private bool _serviceStartAttempted;

    internal int ConnectDelay { get; set; } = 1000;
    internal int EppConnectionTimeout { get; set; } = 5000;

    public event EventHandler Connected;

    public ReconnectingClient(
        IEndpointProtectionInfo endpointProtectionInfo,
        Lazy<IEpSdkClient> epSdkClient,
        IEventTracker eventTracker,
        IEppService eppService,
        IRepairService repairService, 
        IGlobalSettings settings,
        ITaskRunner taskRunner,
        IClock clock)
    {
        _endpointProtectionInfo = endpointProtectionInfo;
        _epSdkClient = epSdkClient;
        _eventTracker = eventTracker;
        _eppService = eppService;
        _repair = repairService;
        _settings = settings;
        _taskRunner = taskRunner;
        _clock = clock;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        if (!_endpointProtectionInfo.IsProtectionSdkInstalled) return;
        _cancellationToken = cancellationToken;
        _epSdkClient.Value.OnConnected += OnConnected;
        _epSdkClient.Value.OnUnexpectedDisconnect += OnUnexpectedDisconnect;
        // Because the loop is awaited, StartAsync completes only once the client connects, the
        // token is cancelled, StopAsync runs or the counter reaches int.MaxValue.
        await TryConnect();
    }

    public Task StopAsync()
    {
        if (!_endpointProtectionInfo.IsProtectionSdkInstalled) return Task.CompletedTask;
        // Set before unsubscribing and disposing, so a running retry loop exits at its next check.
        _serviceStopping = true;
        _epSdkClient.Value.OnConnected -= OnConnected;
        _epSdkClient.Value.OnUnexpectedDisconnect -= OnUnexpectedDisconnect;
        _epSdkClient.Value.Dispose();
        return Task.CompletedTask;
    }

    public bool IsConnected => _epSdkClient.Value.IsConnected();

    internal int MaxConnectFailures
    {
        get
        {
            var maxFailures = _settings.Read(SettingsSections.Tasks, "EppReconnectMaxFailure", DefaultMaxConnectionFailures);
            // Out-of-range settings fall back to the default: 50 stays 50, while 0, -1 or 300
            // become 120. The setting is read on every failure, so a changed value applies to the
            // next attempt.
            if (maxFailures <= 0 || maxFailures > DefaultMaxConnectionFailures)
            {
                return DefaultMaxConnectionFailures;
            }

            return maxFailures;
        }
    }

    private void OnConnected(object sender, EventArgs args)
    {
        Interlocked.Exchange(ref _connectionFailedCounter, 0);
        _serviceStartAttempted = false; // Reset for next failure cycle
        _logger.Information("Connected");
        Connected?.Invoke(sender, args);
    }

    private void OnUnexpectedDisconnect(object sender, EventArgs args)
    {
        // The new loop starts counting from zero and runs on the thread pool with the token saved
        // by StartAsync.
        Interlocked.Exchange(ref _connectionFailedCounter, 0);
        _logger.Information("Disconnected unexpectedly");
        _taskRunner.StartOnThreadPoolThread(TryConnect, _cancellationToken);
    }

    private async Task TryConnect()
    {
        while (!IsConnected)
        {
            if (_cancellationToken.IsCancellationRequested || _serviceStopping) break;

            // This is checked before the increment below, so the counter never wraps past
            // int.MaxValue; reaching it ends the loop with no further escalation.
            if (_connectionFailedCounter == int.MaxValue)
            {
                _logger.Fatal("Reached maximum EPP connection retries");
                break;
            }

            try
            {
                _epSdkClient.Value.Connect(EppConnectionTimeout);
            }
            catch (Exception e)
            {
                _logger.Verbose(e, "Error trying to connect to EP SDK. Failed {ConnectionFailedCounter} times",
                    _connectionFailedCounter);

                // The test is equality, not >=, so escalation fires once per cycle at exactly
                // MaxConnectFailures; later failures keep counting without escalating until the
                // counter is reset. Example: with the default of 120, the 120th failure escalates
                // and the 121st does not.
                if (Interlocked.Increment(ref _connectionFailedCounter) == MaxConnectFailures)
                {
                    TrackConnectionFailureEvent(e.Message, e.InnerException?.Message);
                    HandleConnectionFailure();
                }
            }

            // The delay runs after every attempt, successful or not, and takes no token, so a stop
            // request is noticed only after the delay ends.
            await Task.Delay(ConnectDelay);
        }
    }

    private void HandleConnectionFailure()
    {
        lock (_serviceStartLock)
        {
            // If we haven't tried to start the services yet, try that first
            if (!_serviceStartAttempted)
            {
                _serviceStartAttempted = true;
                
                // A false result also covers a service that is already running or not installed,
                // so in those cases the code falls through to repair at once.
                if (TryStartEppService())
                {
                    _logger.Information("EPP service started successfully, continuing connection attempts");
                    // Reset the counter and continue trying to connect
                    Interlocked.Exchange(ref _connectionFailedCounter, 0);
                    return;
                }
            }
            else
            {
                _logger.Information("EPP service start already attempted, proceeding with repair");
            }
        }

        // If starting services failed or was already attempted, proceed to plugin repair
        TriggerRepair();
    }

    private void TriggerRepair()
    {
        // RepairAsync is not awaited. Exception is read as soon as the call returns, so it is
        // non-null only if the task has already faulted by then. Returning true from Handle marks
        // each inner exception as handled, so nothing is rethrown here.
        _repair.RepairAsync(_cancellationToken).Exception?.Handle(repairEx =>
        {
            _logger.Error(repairEx, "Error in repair flow");
            return true;
        });
    }

    private bool TryStartEppService()
    {
        var startTime = _clock.UtcNow;
        var serviceStartTimeout = GetServiceStartTimeout();
        // Failure is only the starting value. The finally block reports a result only once
        // shouldTrack is set, so the two skipped cases below send no event.
        var result = ServiceRestartResult.Failure;
        var durationMs = TimeSpan.Zero;
        bool shouldTrack = false;

        try
        {
            var serviceStatus = _eppService.GetStatus();
            
            if (serviceStatus == ServiceStatus.Running)
            {
                _logger.Information("EPP service is already running, skipping start attempt");
                return false;
            }

            if (serviceStatus == ServiceStatus.NotInstalled)
            {
                _logger.Information("EPP service is not installed, skipping start attempt");
                return false;
            }

            _logger.Information("Attempting to start EPP service (current status: {Status})", serviceStatus);
            
            shouldTrack = true;
            var success = _eppService.TryStartService(serviceStartTimeout);
            durationMs = _clock.UtcNow - startTime;

            if (success)
            {
                result = ServiceRestartResult.Success;
                _logger.Information("EPP service started successfully in {Duration}ms", durationMs.TotalMilliseconds);
            }
            else if (durationMs >= serviceStartTimeout)
            {
                // Elapsed time tells a timeout apart from a plain failure. Example: with a 900 s
                // timeout, a false result after 900.4 s is Timeout, and a false result after 3 s
                // is Failure.
                result = ServiceRestartResult.Timeout;
                _logger.Warning("EPP service start timed out after {Duration}ms", durationMs.TotalMilliseconds);
            }
            else
            {
                result = ServiceRestartResult.Failure;
                _logger.Warning("Failed to start EPP service after {Duration}ms", durationMs.TotalMilliseconds);
            }

            return success;
        }
        catch (Exception e)
        {
            // An exception is reported as Error; durationMs stays zero if the exception was thrown
            // before the elapsed time was measured.
            shouldTrack = true;
            result = ServiceRestartResult.Error;
            _logger.Error(e, "Exception occurred while attempting to start EPP service after {Duration}ms",
                durationMs.TotalMilliseconds);
            return false;
        }
        finally
        {
            if (shouldTrack)
            {
                // The result is sent as the lowercase enum name, for example success or timeout,
                // with the duration cut to whole milliseconds.
                var resultString = result.ToString().ToLowerInvariant();
                _eventTracker.EpServiceStartAttempt(resultString, durationMs: (long)durationMs.TotalMilliseconds);
            }
        }
    }

    private TimeSpan GetServiceStartTimeout()
    {
        var timeoutSeconds = _settings.Read(SettingsSections.Tasks, "EppServiceStartTimeout", DefaultServiceRestartTimeoutSeconds);
        // The timeout is clamped to the range (0, 900] seconds: 60 gives one minute, while 1200, 0
        // or -5 all give 900.
        if (timeoutSeconds > MaxServiceRestartTimeoutSeconds)
        {
            timeoutSeconds = MaxServiceRestartTimeoutSeconds;
        }
        
        if (timeoutSeconds <= 0)
        {
            timeoutSeconds = MaxServiceRestartTimeoutSeconds;
        }
        
        return TimeSpan.FromSeconds(timeoutSeconds);
    }

    private void TrackConnectionFailureEvent(string error, string innerException)
    {
        // Unknown is sent when reading the status throws, so the failure event is always tracked;
        // the inner message may be null.
        ServiceStatus serviceStatus = ServiceStatus.Unknown;
        try
        {
            serviceStatus = _eppService.GetStatus();
        }
        catch (Exception e)
        {
            _logger.Error(e, "Error getting EPP service status");
        }

        _eventTracker.EpSdkConnectionFailed(error, serviceStatus.ToString(), innerException);
    }
}

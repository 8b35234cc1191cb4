/*
 * Keeps the SDK worker's connection service running until it has been idle for a minute. Run
 * starts the host on the configured pipe and records the current time. That time is reset on every
 * incoming API call and on every poll while the coordinator reports busy work. Run returns only
 * once neither has happened for the whole idle span.
 */
#region

using System;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Communication;
using DryIocAttributes;
using Serilog;

#endregion

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    [ExportEx(typeof(IOpswatSdkHost))]
    internal class OpswatSdkHost : IOpswatSdkHost
    {
        private readonly TimeSpan _idleTimeout = TimeSpan.FromMinutes(1);

        private readonly IClock _clock;
        private readonly IConnectionServiceHost _connectionServiceHost;
        private readonly ISwuCommunicationConfiguration _communicationConfiguration;
        private readonly IOpswatCoordinator _opswatCoordinator;
        private readonly IThread _thread;

        private readonly IOpswatSdkServiceHost _opswatSdkServiceHost;

        private DateTime _lastOperationTimestamp;

        public OpswatSdkHost(IOpswatSdkServiceHost opswatSdkServiceHost, IConnectionServiceHost connectionServiceHost,
            ISwuCommunicationConfiguration communicationConfiguration, IOpswatCoordinator opswatCoordinator,
            IClock clock, IThread thread)
        {
            _opswatSdkServiceHost = opswatSdkServiceHost;
            _connectionServiceHost = connectionServiceHost;
            _communicationConfiguration = communicationConfiguration;
            _opswatCoordinator = opswatCoordinator;
            _clock = clock;
            _thread = thread;
        }

        public void Run()
        {
            _connectionServiceHost.Start(_communicationConfiguration.PipeName);
            _lastOperationTimestamp = _clock.UtcNow;

            _opswatSdkServiceHost.ApiMethodCalling += (sender, e) => ResetTimeout();

            // Example: the last call is recorded at t=0 and the loop polls every ten seconds. The
            // polls at t=10 through t=60 pass because the test is inclusive, and the poll at t=70
            // ends the loop. Run therefore returns between one minute and about seventy seconds
            // after the last activity.
            while (_clock.UtcNow <= _lastOperationTimestamp + _idleTimeout || _opswatCoordinator.IsBusy)
            {
                if (_opswatCoordinator.IsBusy)
                {
                    // While the coordinator is busy the timestamp keeps moving forward, so the
                    // idle minute starts counting only once the coordinator is free.
                    ResetTimeout();
                }
                _thread.Sleep(TimeSpan.FromSeconds(10));
            }
        }

        private void ResetTimeout()
        {
            _lastOperationTimestamp = _clock.UtcNow;
        }
    }
}

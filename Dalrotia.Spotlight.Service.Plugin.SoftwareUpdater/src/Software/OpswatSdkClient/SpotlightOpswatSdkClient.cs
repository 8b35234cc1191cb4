/*
 * Client-side face of the SDK worker. It forwards scan and update requests, and status and
 * last-scan queries, to the service client and returns the answers as Maybe values. Incoming
 * status changes pass through the status processor before they are raised again. Update-attempt
 * timestamps come both from the worker's event and from accepted InitiateUpdate calls, which also
 * write them to global settings. GetLastUpdateAttemptTimestamp reads that stored value back.
 */
#region

using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater.OpswatSdk;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;

#endregion

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    internal class SpotlightOpswatSdkClient : ISwuSpotlightClient
    {
        /// <summary>
        /// Key under the software updater settings section; InitiateUpdate writes it and
        /// GetLastUpdateAttemptTimestamp reads it.
        /// </summary>
        private const string LastUpdateAttemptSetting = "LastUpdateAttemptSetting";

        private readonly IGlobalSettings _settings;

        private readonly IStatusProcessor _statusProcessor;

        private readonly IClock _clock;
        private readonly IOpswatSdkServiceClient _opswatSdkServiceClient;
        private readonly IOpswatSdkVersionProvider _opswatSdkVersionProvider;

        public event EventHandler<StatusChangedEventArgs> StatusChanged;
        public event EventHandler<DateTimeOffset> LastUpdateAttemptTimestampChanged;

        public SpotlightOpswatSdkClient(IOpswatSdkServiceClient opswatSdkServiceClient,
            IOpswatSdkVersionProvider opswatSdkVersionProvider, IStatusProcessor statusProcessor,
            IGlobalSettings settings, IClock clock)
        {
            _opswatSdkServiceClient = opswatSdkServiceClient;
            _opswatSdkVersionProvider = opswatSdkVersionProvider;
            _statusProcessor = statusProcessor;
            _settings = settings;
            _clock = clock;

            // The worker's events are hooked up here, so a client raises events from the moment it
            // is constructed. The timestamp event is raised again with this client as the sender
            // and only the DateTimeOffset as the payload.
            _opswatSdkServiceClient.StatusChanged += OnStatusChanged;
            _opswatSdkServiceClient.LastUpdateAttemptTimestampChanged +=
                (sender, args) => LastUpdateAttemptTimestampChanged?.Invoke(this, args.LastUpdateAttempt);
        }

        public Maybe<SdkVersion> GetSdkVersion()
        {
            return _opswatSdkVersionProvider.GetCurrentVersion()
                .Select(version => version.ToSdkVersion());
        }

        public Maybe<bool> InitiateScan(TimeSpan timeout)
        {
            return ParseResponse(_opswatSdkServiceClient.InitiateScan(new InitiateScanArgs{Timeout =  timeout}));
        }

        public Maybe<bool> InitiateUpdate(ProductIdentifier product)
        {
            var result = ParseResponse(_opswatSdkServiceClient.InitiateUpdate(new InitiateUpdateArgs{ProductId =  product}));
            // The attempt time is saved and raised only when the worker accepted the update (true).
            // Rejected or unknown responses leave the previous timestamp in place.
            result.Where(val => val).MatchSome(_ =>
            {
                var attempt = _clock.OffsetUtcNow;
                _settings.Write(SettingsSections.SoftwareUpdaterSettings, LastUpdateAttemptSetting, attempt);
                LastUpdateAttemptTimestampChanged?.Invoke(this, attempt);
            });

            return result;
        }

        public Maybe<ScanResult> GetLastScanResult()
        {
            var response = _opswatSdkServiceClient.GetLastScanResult();

            // Any response other than Ok yields None, whatever Result holds.
            return response.Response != EResponse.Ok ? Maybe<ScanResult>.None : response.Result;
        }

        public Maybe<Status> GetStatus()
        {
            var response = _opswatSdkServiceClient.GetStatus();

            // As with the scan result, the status is passed through only on an Ok response.
            return response.Response != EResponse.Ok ? Maybe<Status>.None : response.Status;
        }

        public Maybe<DateTimeOffset> GetLastUpdateAttemptTimestamp()
        {
            // A missing setting reads as null, which becomes None.
            return _settings.Read<DateTimeOffset?>(SettingsSections.SoftwareUpdaterSettings, LastUpdateAttemptSetting, null).AsMaybe();
        }

        public void Dispose()
        {
        }

        private void OnStatusChanged(object sender, StatusChangedArgs args)
        {
            // The processor may change the status before subscribers see it, for example by
            // clearing the state of an update failure that needs a reboot.
            Status status = _statusProcessor.Process(args.Status);
            StatusChanged?.Invoke(this, new StatusChangedEventArgs(status));
        }

        /// <summary>
        /// Three-way mapping: Ok becomes true, XException becomes false, and every other response
        /// code becomes None. Callers can therefore tell an XException apart from any other non-Ok
        /// answer.
        /// </summary>
        private static Maybe<bool> ParseResponse(DefaultResponse response)
        {
            switch (response.Response)
            {
                case EResponse.Ok:
                    return true;

                case EResponse.XException:
                    return false;
            }

            return Maybe<bool>.None;
        }
    }
}

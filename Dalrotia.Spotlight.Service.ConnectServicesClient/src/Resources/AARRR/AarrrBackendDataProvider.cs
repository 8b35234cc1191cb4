/*
 * Keeps an "AarrrBackendData" entry in the application-data settings section up to date with the
 * user id, device id and license type. These values come from the current OAuth token and the main
 * license. Start combines two sources: the token, from a one-off fetch merged with the token feed,
 * and the main license feed. Each time either source emits after both have produced a value,
 * UpdateAarrrBackendData rewrites the entry as JSON. Its boolean result only reports whether
 * anything was written and is not observed by the subscription. Stop disposes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils.Controls;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AARRR
{
    [ExportEx(typeof(IManagedService))]
    public class AarrrBackendDataProvider : IStartStoppable
    {
        private readonly IBackendDeviceIdProvider _backendDeviceIdProvider;
        private readonly IBackendUserIdProvider _backendUserIdProvider;
        private readonly IOAuthTokenProvider _tokenProvider;
        private readonly ILicenseProvider _licenseProvider;
        private readonly IOAuthTokenFeed _tokenFeed;
        private readonly IGlobalSettings _settings;

        /// <summary>
        /// Null until Start runs; Stop tolerates that through the null-conditional call.
        /// </summary>
        private IDisposable _backendDataSubscription;

        public AarrrBackendDataProvider(
            IGlobalSettings settings,
            IBackendDeviceIdProvider backendDeviceIdProvider,
            IBackendUserIdProvider backendUserIdProvider,
            ILicenseProvider licenseProvider,
            IOAuthTokenProvider tokenProvider,
            IOAuthTokenFeed tokenFeed)
        {
            _backendDeviceIdProvider = backendDeviceIdProvider;
            _backendUserIdProvider = backendUserIdProvider;
            _tokenProvider = tokenProvider;
            _licenseProvider = licenseProvider;
            _tokenFeed = tokenFeed;
            _settings = settings;
        }

        public void Start()
        {
            // CombineLatest only starts calling UpdateAarrrBackendData once a token and a license
            // have each arrived. After that, every new token or license reuses the latest value of
            // the other.
            _backendDataSubscription =
                Observable.CombineLatest(
                        Observable.Merge(
                            Observable.FromAsync(() => _tokenProvider.GetTokenAsync()),
                            _tokenFeed
                        ),
                        Observable.Merge(_licenseProvider.MainLicenseFeed),
                        UpdateAarrrBackendData)
                    .Subscribe();
        }

        /// <summary>
        /// Returns false and leaves the stored entry untouched when the token yields no user id or
        /// no device id; returns true after writing.
        /// </summary>
        public bool UpdateAarrrBackendData(OAuthToken token, LicenseInformation license)
        {
            var userId = _backendUserIdProvider.ExtractUserId(token).ValueOrDefault();
            if (string.IsNullOrEmpty(userId))
            {
                return false;
            }
            var deviceId = _backendDeviceIdProvider.ExtractDeviceId(token).ValueOrDefault();
            if (string.IsNullOrEmpty(deviceId))
            {
                return false;
            }
            var licenseType = GetLicenseType(license);

            // With user "u1", device "d1" and a premium non-trial license, the stored JSON is
            // {"uid":"u1","device_id":"d1","license_type":"paid"}.
            var backendData = new Dictionary<string, string>
            {
                ["uid"] = userId ?? "",
                ["device_id"] = deviceId ?? "",
                ["license_type"] = licenseType ?? ""
            };

            var backendDataJson = JsonConvert.SerializeObject(backendData);
            _settings.Write(SettingsSections.ApplicationData, "AarrrBackendData",
                backendDataJson);

            return true;
        }

        public void Stop()
        {
            _backendDataSubscription?.Dispose();
        }

        /// <summary>
        /// The license must not be null, because its Type is read directly.
        /// </summary>
        private string GetLicenseType(LicenseInformation license)
        {
            switch (license.Type)
            {
                case LicenseType.Free:
                    return "free";
                case LicenseType.Trial:
                    return "trial";
                case LicenseType.Premium:
                    // A premium license that reports itself as a trial is counted as "trial", not
                    // "paid".
                    if (license.IsTrial())
                    {
                        return "trial";
                    }
                    return "paid";
                default:
                    // Any other enum value is stored as text such as "unknown type " followed by
                    // the value's name.
                    return string.Format("unknown type {0}", license.Type);
            }
        }
    }
}

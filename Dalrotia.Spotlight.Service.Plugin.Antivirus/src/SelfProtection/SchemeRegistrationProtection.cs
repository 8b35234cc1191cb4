/*
 * On protection SDK installations, adds the product's scheme registry key to real-time
 * protection's list of protected registry keys with a fixed access list. StartAsync runs the work
 * on a thread-pool thread. If the first attempt fails, a handler attaches to the SDK's Connected
 * event and retries on each connection until an attempt succeeds, then detaches. An attempt
 * succeeds when the key is already listed or the add call reports true. Errors from either API
 * call are logged and count as failure. Dependencies are Lazy, so they are resolved only when the
 * work runs.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.SelfProtection
{
    [ExportEx(typeof(IManagedService))]
    internal sealed class SchemeRegistrationProtection : IAsyncStartable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<SchemeRegistrationProtection>(Component.Protection);
        /// <summary>
        /// Native NT form of the key, as the protected-key list reports it; used only to detect an
        /// existing entry.
        /// </summary>
        private const string EppProtectedSchemePath = @"\REGISTRY\MACHINE\SOFTWARE\Classes\Dalrotia.Security";
        /// <summary>
        /// The same key in HKEY_LOCAL_MACHINE form, which is the form passed when adding it.
        /// </summary>
        private const string SchemeRegistrationPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Dalrotia.Security";
        
        private readonly ITaskRunner _taskRunner;
        private readonly Lazy<IEpSdkApi> _epSdkApi;
        private readonly Lazy<IEndpointProtectionInfo> _endpointProtectionInfo;
        private readonly Lazy<IRealTimeProtectionConfiguratorApi> _realTimeProtectionConfiguratorApi;

        public SchemeRegistrationProtection(ITaskRunner taskRunner, Lazy<IEpSdkApi> epSdkApi, Lazy<IEndpointProtectionInfo> endpointProtectionInfo, Lazy<IRealTimeProtectionConfiguratorApi> realTimeProtectionConfiguratorApi)
        {
            _taskRunner = taskRunner;
            _epSdkApi = epSdkApi;
            _endpointProtectionInfo = endpointProtectionInfo;
            _realTimeProtectionConfiguratorApi = realTimeProtectionConfiguratorApi;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            return _taskRunner.RunOnThreadPoolThread(ProtectSchemeRegistration, cancellationToken);
        }

        private void ProtectSchemeRegistration()
        {
            var isEppInstalled = _endpointProtectionInfo.Value.IsProtectionSdkInstalled;

            if (!isEppInstalled)
            {
                _logger.Debug("Protection SDK not installed. Protecting scheme registration skipped.");
                return;
            }

            if (!TryAddSchemePathToProtectionList())
            {
                // The subscription is made only after a failed first attempt; if the first attempt
                // succeeds, no handler is attached.
                _epSdkApi.Value.Connected += OnEppConnected;
            }
        }

        private void OnEppConnected(object sender, EventArgs e)
        {
            if (TryAddSchemePathToProtectionList())
            {
                // Detaches only on success, so a failed attempt is retried on the next Connected
                // event.
                _epSdkApi.Value.Connected -= OnEppConnected;
            }
        }

        private bool TryAddSchemePathToProtectionList()
        {
            return _realTimeProtectionConfiguratorApi.Value
                .GetProtectedRegistryKeys()
                .Match(protectedPaths =>
                    {
                        // An exact, case-sensitive string comparison against the native path form.
                        if (protectedPaths.Any(x => x == EppProtectedSchemePath))
                        {
                            _logger.Debug("Scheme registration path already protected.");
                            return true;
                        }
                        // Anti-malware and system get full rights; users get read only.
                        var acl = new AccessControlList
                        {
                            AntiMalware = AccessControlListRights.All,
                            System = AccessControlListRights.All,
                            User = AccessControlListRights.Read
                        };

                        return _realTimeProtectionConfiguratorApi.Value.AddRegistryKeyToProtectionList(SchemeRegistrationPath, acl).Match(
                            result =>
                            {
                                _logger.Debug("Adding trusted registry path: {Result}.", result);
                                return result;
                            },
                            error =>
                            {
                                error.Log(_logger, "Failed to add trusted registry path");
                                return false;
                            });
                    },
                    error =>
                    {
                        error.Log(_logger, "Failed to get protection information");
                        return false;
                    });

        }
    }
}

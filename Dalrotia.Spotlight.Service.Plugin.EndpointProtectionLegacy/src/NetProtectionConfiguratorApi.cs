/*
 * Exposes the SDK's network protection settings through INetProtectionConfiguratorApi: SSL
 * interception, allowed and denied domain lists, allowed application paths and blocking pages.
 * Each call returns a Result from IEpSdkApi. Reads and single edits use Invoke on a configurator
 * cached at construction. When that creation fails, a Connected handler retries it until it
 * succeeds, and calls in the meantime throw NotConnectedException inside the Invoke delegate.
 * Edits that touch both domain lists or many domains use InvokeAsAdmin, and blocking-page setup
 * uses InvokeAsTrusted. Each of those builds a new configurator from the supplied message recorder
 * instead of using the cached one.
 */
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Serilog;
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal sealed class NetProtectionConfiguratorApi : INetProtectionConfiguratorApi
    {
        /// <summary>
        /// Forwarded from the cached SDK configurator with its original sender and arguments.
        /// Configurators created in the admin or trusted paths have no such forwarding.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        /// <summary>
        /// Null until creation succeeds in the constructor or in OnConnected, which assigns it
        /// again.
        /// </summary>
        private INetProtectionConfigurator _netProtectionConfigurator;

        private readonly ILogger _logger = LoggerFactory.GetLogger<NetProtectionConfiguratorApi>(Component.PluginPrimary);

        public NetProtectionConfiguratorApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            // A failure is logged and subscribes OnConnected, and construction finishes with a
            // null configurator.
            _netProtectionConfigurator = CreateNetProtectionConfiguratorInstance().Match(
                netProtectionConfigurator => netProtectionConfigurator,
                error =>
                {
                    _epSdkApi.Connected += OnConnected;
                    error.Log(_logger, "Failed to create NetProtectionConfigurator instance.");
                    return null;
                });
        }

        public Result<bool, EpSdkError> GetSslInterception()
        {
            return _epSdkApi.Invoke(() => NetProtectionConfiguratorInstance.SslInterception);
        }

        public Result<bool, EpSdkError> SetSslInterception(bool enabled)
        {
            // Returns true once the assignment completes. The Result carries whether it succeeded.
            return _epSdkApi.Invoke(() =>
            {
                NetProtectionConfiguratorInstance.SslInterception = enabled;
                return true;
            });
        }

        public Result<List<string>, EpSdkError> GetAllowedDomains()
        {
            return _epSdkApi.Invoke(() => NetProtectionConfiguratorInstance.AllowedDomains_Get());
        }

        public Result<bool, EpSdkError> AddAllowedDomain(string domain)
        {
            return _epSdkApi.Invoke(() =>
            {
                NetProtectionConfiguratorInstance.AllowedDomains_Add(domain);
                return true;
            });
        }

        public Result<bool, EpSdkError> RemoveAllowedDomain(string domain)
        {
            return _epSdkApi.Invoke(() =>
            {
                NetProtectionConfiguratorInstance.AllowedDomains_Remove(domain);
                return true;
            });
        }

        public Result<bool, EpSdkError> ModifyAllowedDomain(string domain)
        {
            // Moves a domain from the denied list to the allowed list on one admin configurator,
            // with the removal made before the add. For example, for "x.test" the calls are
            // DeniedDomains_Remove("x.test") and then AllowedDomains_Add("x.test").
            return _epSdkApi.InvokeAsAdmin(messageRecorder =>
            {
                var configurator = new NetProtectionConfigurator((MessageRecorder)messageRecorder);
                configurator.DeniedDomains_Remove(domain);
                configurator.AllowedDomains_Add(domain);
                return true;
            });
        }

        public Result<List<string>, EpSdkError> GetDeniedDomains()
        {
            return _epSdkApi.Invoke(() => NetProtectionConfiguratorInstance.DeniedDomains_Get());
        }

        public Result<bool, EpSdkError> AddDeniedDomain(string domain)
        {
            return _epSdkApi.Invoke(() =>
            {
                NetProtectionConfiguratorInstance.DeniedDomains_Add(domain);
                return true;
            });
        }

        public Result<bool, EpSdkError> RemoveDeniedDomain(string domain)
        {
            return _epSdkApi.Invoke(() =>
            {
                NetProtectionConfiguratorInstance.DeniedDomains_Remove(domain);
                return true;
            });
        }

        public Result<bool, EpSdkError> ModifyDeniedDomain(string domain)
        {
            // Mirror of ModifyAllowedDomain: the domain is removed from the allowed list first and
            // then added to the denied list, on a new admin configurator.
            return _epSdkApi.InvokeAsAdmin(messageRecorder =>
            {
                var configurator = new NetProtectionConfigurator((MessageRecorder)messageRecorder);
                configurator.AllowedDomains_Remove(domain);
                configurator.DeniedDomains_Add(domain);
                return true;
            });
        }

        public Result<bool, EpSdkError> RemoveAllDomains(List<string> allowedDomains, List<string> deniedDomains)
        {
            // Removes only the domains passed in, not every entry the SDK holds. Both lists must
            // be non-null, because ForEach is called on each. Example: allowed ["a.test",
            // "b.test"] with an empty denied list gives two AllowedDomains_Remove calls and no
            // DeniedDomains_Remove call.
            return _epSdkApi.InvokeAsAdmin(messageRecorder =>
            {
                var configurator = new NetProtectionConfigurator((MessageRecorder)messageRecorder);
                allowedDomains.ForEach(domain => configurator.AllowedDomains_Remove(domain));
                deniedDomains.ForEach(domain => configurator.DeniedDomains_Remove(domain));
                return true;
            });
        }

        public Result<List<string>, EpSdkError> GetAllowedApps()
        {
            return _epSdkApi.Invoke(() => NetProtectionConfiguratorInstance.AllowedAppFullPaths_Get());
        }

        public Result<bool, EpSdkError> AddAllowedApp(string path)
        {
            return _epSdkApi.Invoke(() =>
            {
                NetProtectionConfiguratorInstance.AllowedAppFullPaths_Add(path);
                return true;
            });
        }

        public Result<bool, EpSdkError> RemoveAllowedApp(string path)
        {
            return _epSdkApi.Invoke(() =>
            {
                NetProtectionConfiguratorInstance.AllowedAppFullPaths_Remove(path);
                return true;
            });
        }

        public Result<bool, EpSdkError> ConfigureBlockingPages(string aucPage, string blacklistPage, string downloadPage)
        {
            // Uses the trusted path and a new configurator. The three page properties are assigned
            // from their arguments as given, in the order Auc, blacklist, download.
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                var configurator = new NetProtectionConfigurator((MessageRecorder)messageRecorder);
                configurator.BlockingPageOnAucCategoryDetection = aucPage;
                configurator.BlockingPageOnBlacklisted = blacklistPage;
                configurator.BlockingPageOnFileDetection = downloadPage;
                return true;
            });
        }

        /// <summary>
        /// Retries creation on each Connected event. On success it unsubscribes itself. On failure
        /// it stays subscribed, so the next connection tries again.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            _netProtectionConfigurator = CreateNetProtectionConfiguratorInstance().Match(
                configurator =>
                {
                    _epSdkApi.Connected -= OnConnected;
                    return configurator;
                },
                error =>
                {
                    _logger.Error("Failed to create NetProtectionConfigurator instance");
                    return null;
                });
        }

        private Result<INetProtectionConfigurator, EpSdkError> CreateNetProtectionConfiguratorInstance()
        {
            return _epSdkApi.Invoke<INetProtectionConfigurator>(() =>
            {
                var netProtectionConfigurator = new NetProtectionConfigurator((EppClient)_epSdkClient);
                netProtectionConfigurator.ConfigurationChanged += (sender, args) => ConfigurationChanged?.Invoke(sender, args);
                return netProtectionConfigurator;
            });
        }

        /// <summary>
        /// Throws NotConnectedException when the configurator is missing. It is read only inside
        /// Invoke delegates and never in the admin or trusted paths.
        /// </summary>
        private INetProtectionConfigurator NetProtectionConfiguratorInstance => _netProtectionConfigurator ?? throw new NotConnectedException();
    }
}

/*
 * Wraps the SDK's network protection configurator, which covers SSL interception, the allowed and
 * denied domain lists, allowed application paths and blocking pages. Plain getters and setters run
 * through IEpSdkApi.Invoke on one cached configurator, which is created in the constructor or on a
 * later Connected event and throws NotConnectedException until then; its ConfigurationChanged
 * event is re-raised from this class. Operations that touch both domain lists run through
 * InvokeAsAdmin, and blocking-page setup runs through InvokeAsTrusted, each on a configurator
 * built for that call's message recorder, so they do not need the cached instance.
 * NotConnectedException, thrown by all three SDK wrappers, is also declared here.
 */
using System;
using System.Collections.Generic;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using DryIocAttributes;
using MessageRpc.Net;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(INetProtectionConfiguratorApi))]
    internal sealed class NetProtectionConfiguratorApi : INetProtectionConfiguratorApi
    {
        private readonly IEpSdkApi _epSdkApi;
        private readonly Lazy<IEpSdkClient> _epSdkClient;
        /// <summary>
        /// Null until creation succeeds; read only through NetProtectionConfiguratorInstance.
        /// </summary>
        private INetProtectionConfigurator _netProtectionConfigurator;

        public event EventHandler ConfigurationChanged;

        private readonly ILogger _logger = LoggerFactory.GetLogger<NetProtectionConfiguratorApi>(Dalrotia.Spotlight.Common.Utils.Logging.Component.Service);

        public NetProtectionConfiguratorApi(IEpSdkApi epSdkApi, Lazy<IEpSdkClient> epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            
            // On failure the field stays null and OnConnected is attached to retry. On success no
            // Connected handler is attached at all.
            _netProtectionConfigurator = CreateNetProtectionConfiguratorInstance().Match(
                instance => instance,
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

        /// <summary>
        /// Moves a domain from the denied list to the allowed list within one admin call. The
        /// removal runs first so the domain is not left in both lists.
        /// </summary>
        public Result<bool, EpSdkError> ModifyAllowedDomain(string domain)
        {
            return _epSdkApi.InvokeAsAdmin(messageRecorder =>
            {
                var instance = new NetProtectionConfigurator(messageRecorder);
                instance.DeniedDomains_Remove(domain);
                instance.AllowedDomains_Add(domain);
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

        /// <summary>
        /// Reverse of ModifyAllowedDomain: on one admin configurator, it removes the domain from
        /// the allowed list and then adds it to the denied list.
        /// </summary>
        public Result<bool, EpSdkError> ModifyDeniedDomain(string domain)
        {
            return _epSdkApi.InvokeAsAdmin(messageRecorder =>
            {
                var instance = new NetProtectionConfigurator(messageRecorder);
                instance.AllowedDomains_Remove(domain);
                instance.DeniedDomains_Add(domain);
                return true;
            });
        }

        /// <summary>
        /// Removes each listed domain from its own list, allowed domains first and then denied
        /// ones. Empty lists make no SDK calls and still return true, while a null list throws
        /// NullReferenceException inside the delegate at ForEach.
        /// </summary>
        public Result<bool, EpSdkError> RemoveAllDomains(List<string> allowedDomains, List<string> deniedDomains)
        {
            return _epSdkApi.InvokeAsAdmin(messageRecorder =>
            {
                var configurator = new NetProtectionConfigurator(messageRecorder);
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

        /// <summary>
        /// Sets all three blocking pages in one trusted call, each argument going to its own
        /// property. For example, downloadPage becomes the page used on file detection.
        /// </summary>
        public Result<bool, EpSdkError> ConfigureBlockingPages(string aucPage, string blacklistPage, string downloadPage)
        {
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                var instance = new NetProtectionConfigurator(messageRecorder);
                instance.BlockingPageOnAucCategoryDetection = aucPage;
                instance.BlockingPageOnBlacklisted = blacklistPage;
                instance.BlockingPageOnFileDetection = downloadPage;
                return true;
            });
        }

        /// <summary>
        /// Retries creation on every Connected event until one succeeds, then unsubscribes. Unlike
        /// the firewall wrapper, there are no postponed actions to replay.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            _netProtectionConfigurator = CreateNetProtectionConfiguratorInstance().Match(
                instance =>
                {
                    _epSdkApi.Connected -= OnConnected;
                    return instance;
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
                // The cast needs the concrete EppClient. Reading Value here is where the lazy
                // client is first created if nothing else has done so.
                var instance = new NetProtectionConfigurator((EppClient)_epSdkClient.Value);
                // The handler reads ConfigurationChanged at raise time, so subscribers added later
                // still receive it, with the SDK object as sender.
                instance.ConfigurationChanged +=
                    (sender, args) => ConfigurationChanged?.Invoke(sender, args);
                return instance;
            });
        }

        /// <summary>
        /// Throws inside the Invoke delegates while the configurator has not been created yet.
        /// </summary>
        private INetProtectionConfigurator NetProtectionConfiguratorInstance
        {
            get
            {
                if (_netProtectionConfigurator == null)
                {
                    throw new NotConnectedException();
                }

                return _netProtectionConfigurator;
            }
        }
    }

    /// <summary>
    /// Declares no members of its own. FirewallConfiguratorApi, NetProtectionApi and
    /// NetProtectionConfiguratorApi throw it from their instance getters when their cached SDK
    /// object is still null.
    /// </summary>
    public class NotConnectedException : Exception
    {
    }
}

using System;
using System.Collections.Generic;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Web protection lists and settings of the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class NetProtectionConfigurator : Proxy<INetProtectionConfigurator>, INetProtectionConfigurator
    {
        public NetProtectionConfigurator(IMessenger messenger) : base(messenger)
        {
        }

        public List<string> AllowedDomains_Get() => Call<List<string>>(nameof(AllowedDomains_Get));
        public void AllowedDomains_Add(string domain) => Call(nameof(AllowedDomains_Add), domain);
        public void AllowedDomains_Remove(string domain) => Call(nameof(AllowedDomains_Remove), domain);
        public List<string> DeniedDomains_Get() => Call<List<string>>(nameof(DeniedDomains_Get));
        public void DeniedDomains_Add(string domain) => Call(nameof(DeniedDomains_Add), domain);
        public void DeniedDomains_Remove(string domain) => Call(nameof(DeniedDomains_Remove), domain);
        public List<string> AllowedUrls_Get() => Call<List<string>>(nameof(AllowedUrls_Get));
        public void AllowedUrls_Add(string url) => Call(nameof(AllowedUrls_Add), url);
        public void AllowedUrls_Remove(string url) => Call(nameof(AllowedUrls_Remove), url);
        public List<uint> DeniedWebCategories_Get() => Call<List<uint>>(nameof(DeniedWebCategories_Get));
        public void DeniedWebCategories_Add(uint category) => Call(nameof(DeniedWebCategories_Add), category);
        public void DeniedWebCategories_Remove(uint category) => Call(nameof(DeniedWebCategories_Remove), category);
        public List<string> AllowedAppFullPaths_Get() => Call<List<string>>(nameof(AllowedAppFullPaths_Get));
        public void AllowedAppFullPaths_Add(string path) => Call(nameof(AllowedAppFullPaths_Add), path);
        public void AllowedAppFullPaths_Remove(string path) => Call(nameof(AllowedAppFullPaths_Remove), path);
        public List<AppName> AllowedAppNames_Get() => Call<List<AppName>>(nameof(AllowedAppNames_Get));
        public void AllowedAppNames_Add(AppName appName) => Call(nameof(AllowedAppNames_Add), appName);
        public void AllowedAppNames_Remove(AppName appName) => Call(nameof(AllowedAppNames_Remove), appName);
        public string BlockingPageOnBlacklisted { set => Set(nameof(BlockingPageOnBlacklisted), value); }
        public string BlockingPageOnFileDetection { set => Set(nameof(BlockingPageOnFileDetection), value); }
        public string BlockingPageOnAucCategoryDetection { set => Set(nameof(BlockingPageOnAucCategoryDetection), value); }
        public string BlockingPageOnRequest { set => Set(nameof(BlockingPageOnRequest), value); }
        public string RootCertificateSubject { set => Set(nameof(RootCertificateSubject), value); }
        public bool SslInterception { get => Get<bool>(nameof(SslInterception)); set => Set(nameof(SslInterception), value); }
        public bool SslInterceptRecommendedAppsOnly { get => Get<bool>(nameof(SslInterceptRecommendedAppsOnly)); set => Set(nameof(SslInterceptRecommendedAppsOnly), value); }
        public int CallbackTimeoutMilliseconds { get => Get<int>(nameof(CallbackTimeoutMilliseconds)); set => Set(nameof(CallbackTimeoutMilliseconds), value); }
        public bool NotifyRecommendedRequestsOnly { get => Get<bool>(nameof(NotifyRecommendedRequestsOnly)); set => Set(nameof(NotifyRecommendedRequestsOnly), value); }
        public bool SslInterceptAllDomains { get => Get<bool>(nameof(SslInterceptAllDomains)); set => Set(nameof(SslInterceptAllDomains), value); }
        public bool LocalNetworkScan { get => Get<bool>(nameof(LocalNetworkScan)); set => Set(nameof(LocalNetworkScan), value); }
        public bool IsUrlCloudScanEnabled { get => Get<bool>(nameof(IsUrlCloudScanEnabled)); set => Set(nameof(IsUrlCloudScanEnabled), value); }
        public ArchivesSettings ArchiveSettings { get => Get<ArchivesSettings>(nameof(ArchiveSettings)); set => Set(nameof(ArchiveSettings), value); }
        public event EventHandler ConfigurationChanged { add => Subscribe(nameof(ConfigurationChanged), value); remove => Unsubscribe(nameof(ConfigurationChanged), value); }
    }
}

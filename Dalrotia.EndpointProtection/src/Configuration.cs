using System;
using System.Collections.Generic;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Settings and license of the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class Configuration : Proxy<IConfiguration>, IConfiguration
    {
        public Configuration(IMessenger messenger) : base(messenger)
        {
        }

        public bool ErrorTelemetryEnabled { get => Get<bool>(nameof(ErrorTelemetryEnabled)); set => Set(nameof(ErrorTelemetryEnabled), value); }
        public bool CrashTelemetryEnabled { get => Get<bool>(nameof(CrashTelemetryEnabled)); set => Set(nameof(CrashTelemetryEnabled), value); }
        public string OemCustomerUiPath() => Call<string>(nameof(OemCustomerUiPath));
        public string DefaultUpdateUrl { get => Get<string>(nameof(DefaultUpdateUrl)); set => Set(nameof(DefaultUpdateUrl), value); }
        public bool DebugLogEnabled { get => Get<bool>(nameof(DebugLogEnabled)); set => Set(nameof(DebugLogEnabled), value); }
        public LogLevel EnabledLogLevel { get => Get<LogLevel>(nameof(EnabledLogLevel)); set => Set(nameof(EnabledLogLevel), value); }
        public ulong LogMaxFileSize { get => Get<ulong>(nameof(LogMaxFileSize)); set => Set(nameof(LogMaxFileSize), value); }
        public string ProductType { get => Get<string>(nameof(ProductType)); set => Set(nameof(ProductType), value); }
        public UpdateLicenseResult UpdateOemLicense(string newLicensePath) => Call<UpdateLicenseResult>(nameof(UpdateOemLicense), newLicensePath);
        public string LicenseExpirationDate() => Call<string>(nameof(LicenseExpirationDate));
        public List<PrefixListEntry> PrefixList_Get() => Call<List<PrefixListEntry>>(nameof(PrefixList_Get));
        public List<PrefixListEntry> DefaultPrefixList_Get() => Call<List<PrefixListEntry>>(nameof(DefaultPrefixList_Get));
        public void PrefixList_Set(List<PrefixListEntry> prefixList) => Call(nameof(PrefixList_Set), prefixList);
        public void SetWscExpirationDate(DateTime expirationDate) => Call(nameof(SetWscExpirationDate), expirationDate);
        public DateTime GetWscExpirationDate() => Call<DateTime>(nameof(GetWscExpirationDate));
        public void RemoveWscExpirationDate() => Call(nameof(RemoveWscExpirationDate));
        public ProxySettings ProxySettings { get => Get<ProxySettings>(nameof(ProxySettings)); set => Set(nameof(ProxySettings), value); }
        public void ClearProxy() => Call(nameof(ClearProxy));
        public bool SkipUpdateRevocationCheckFailures { get => Get<bool>(nameof(SkipUpdateRevocationCheckFailures)); set => Set(nameof(SkipUpdateRevocationCheckFailures), value); }
        public void UpdateLicense(string newLicensePath) => Call(nameof(UpdateLicense), newLicensePath);
    }
}

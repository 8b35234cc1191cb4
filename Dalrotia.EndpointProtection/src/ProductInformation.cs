using System;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Component versions reported by the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class ProductInformation : Proxy<IProductInformation>, IProductInformation
    {
        public ProductInformation(IMessenger messenger) : base(messenger)
        {
        }

        public Version VdfVersion => Get<Version>(nameof(VdfVersion));
        public DateTime VdfReleaseDate => Get<DateTime>(nameof(VdfReleaseDate));
        public Version EngineVersion => Get<Version>(nameof(EngineVersion));
        public DateTime EngineReleaseDate => Get<DateTime>(nameof(EngineReleaseDate));
        public Version CoreEngineVersion => Get<Version>(nameof(CoreEngineVersion));
        public Version RtpVersion => Get<Version>(nameof(RtpVersion));
        public Version NetProtectionVersion => Get<Version>(nameof(NetProtectionVersion));
        public Version OnDemandScanVersion => Get<Version>(nameof(OnDemandScanVersion));
        public Version RemediationVersion => Get<Version>(nameof(RemediationVersion));
        public Version QuarantineVersion => Get<Version>(nameof(QuarantineVersion));
        public Version FirewallVersion => Get<Version>(nameof(FirewallVersion));
        public Version SentryVersion => Get<Version>(nameof(SentryVersion));
        public Version EppVersion => Get<Version>(nameof(EppVersion));
        public Version AmsiVersion => Get<Version>(nameof(AmsiVersion));
    }
}

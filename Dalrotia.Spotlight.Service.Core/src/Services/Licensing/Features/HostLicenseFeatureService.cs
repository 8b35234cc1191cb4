/*
 * Serves license features to clients over the host communication layer. GetAllFeatures returns a
 * snapshot array of the provider's features with an Ok response. Each provider Updated event is
 * sent on to clients as FeaturesUpdated with default arguments.
 */
using System.Linq;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Features
{
    [ExportEx(typeof(ILicenseFeatureServiceHost))]
    public class HostLicenseFeatureService :
        HostBaseService,
        ILicenseFeatureServiceHost
    {
        public HostLicenseFeatureService(
            IHostCommunicationService communicationService,
            ILicenseFeatureProvider licenseFeatureProvider)
          : base(
                communicationService)
        {
            _licenseFeatureProvider = licenseFeatureProvider;
            // The subscription lives as long as the provider. The event is sent by name through
            // the base class, so nameof keeps the name in step with the event member below.
            _licenseFeatureProvider.Updated += (sender, args) =>
                SendEvent(nameof(FeaturesUpdated), new DefaultArgs());
        }

        protected override Type ClientServiceType => typeof(ILicenseFeatureServiceClient);

        public LicenseFeatureResponse GetAllFeatures()
        {
            return new LicenseFeatureResponse
            {
                Response = EResponse.Ok,
                Features = _licenseFeatureProvider.GetAllFeatures().ToArray()
            };
        }

        /// <summary>
        /// Never raised directly in this class; clients are notified through SendEvent.
        /// </summary>
        public event EventHandler<DefaultArgs> FeaturesUpdated;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
    }
}

/*
 * Client proxy for license features: GetAllFeatures passes its own method name to the inherited
 * SendCommand against the ILicenseFeatureServiceHost contract. LicenseFeatureProvider reads this
 * response to build its cached feature set.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Services.Licensing
{
    [ExportEx(typeof(ILicenseFeatureServiceClient))]
    public class ClientLicenseFeatureService : ClientBaseService, ILicenseFeatureServiceClient
    {
        public ClientLicenseFeatureService(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(ILicenseFeatureServiceHost);

        /// <summary>
        /// LicenseFeatureProvider subscribes to this event and reloads its feature set whenever it
        /// is raised.
        /// </summary>
        public event EventHandler<DefaultArgs> FeaturesUpdated;

        public LicenseFeatureResponse GetAllFeatures()
        {
            return SendCommand<LicenseFeatureResponse>(nameof(GetAllFeatures));
        }
    }
}

/*
 * Fills an Identity section from the generated identity info: endpoint id, fingerprint,
 * installation id and hardware id. The installation id is sent under the "guid" key.
 */
using Dalrotia.Spotlight.Service.Core.Devices.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto
{
    [ExportEx(typeof(IIdentityFactory))]
    internal class IdentityFactory : IIdentityFactory
    {
        private readonly IGenIdentityInfo _genIdentityInfo;

        public IdentityFactory(IGenIdentityInfo genIdentityInfo)
        {
            _genIdentityInfo = genIdentityInfo;
        }

        /// <summary>
        /// Each call queries all four values again; nothing is cached here.
        /// </summary>
        public Identity Create() =>
            new Identity
            {
                EndpointId = _genIdentityInfo.GetEndpointId(),
                Fingerprint = _genIdentityInfo.GetFingerprint(),
                Guid = _genIdentityInfo.GetInstallationId(),
                HwId = _genIdentityInfo.GetHwId()
            };
    }
}

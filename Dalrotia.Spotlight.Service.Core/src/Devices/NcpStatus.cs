/*
 * Reports NCP as enabled only when both the inbox feature and the NCP feature report enabled, and
 * is registered in the container as INcpStatus.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Inbox;
using Dalrotia.Spotlight.Common.Utils.Ncp;

namespace Dalrotia.Spotlight.Service.Core.Devices
{
    [ExportEx(typeof(INcpStatus))]
    internal class NcpStatus : INcpStatus
    {
        private readonly IInboxFeature _inboxFeature;
        private readonly INcpFeature _ncpFeature;

        public NcpStatus(IInboxFeature inboxFeature, INcpFeature ncpFeature)
        {
            _inboxFeature = inboxFeature;
            _ncpFeature = ncpFeature;
        }

        public bool IsEnabled()
        {
            // Short-circuits: the NCP feature is not queried while the inbox feature is off.
            return _inboxFeature.IsEnabled() && _ncpFeature.IsEnabled();
        }
    }
}

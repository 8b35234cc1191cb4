using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Inbox
{
    /// <summary>
    /// On while the product feature set has IntegratedInbox; a feature set that does not define it
    /// counts as off.
    /// </summary>
    [ExportEx(typeof(IInboxFeature))]
    public class InboxFeature : IInboxFeature
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public InboxFeature(IReadOnlyProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public bool IsEnabled() => _featureSet.Contains(nameof(Features.Features.IntegratedInbox)) == true;
    }
}

/*
 * Holds details of one inspected application: an inspect id, name, path, an updated flag and a
 * trust level, all set once in the constructor and exposed read-only.
 */
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall
{
    public class AppInfo
    {
        public AppInfo(int inspectId, string name, string path, bool updated, TrustLevel trustLevel)
        {
            InspectId = inspectId;
            Name = name;
            Path = path;
            Updated = updated;
            TrustLevel = trustLevel;
        }

        public int InspectId { get; }

        public string Name { get; }

        public string Path { get; }

        public bool Updated { get; }

        public TrustLevel TrustLevel { get; }
    }
}

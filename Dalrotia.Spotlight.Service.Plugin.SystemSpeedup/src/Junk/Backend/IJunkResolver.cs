using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk.Backend
{
    public interface IJunkResolver
    {
        void Initialize(IEnumerable<string> exclusions);

        bool Resolve(JunkIssueStorageItemEntry item);
    }
}

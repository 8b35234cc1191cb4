using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Exclusions
{
    /// <summary>
    /// One source of exclusions (static file, user list, items already cleaned).
    /// </summary>
    public interface IExclusionListBackend
    {
        ExclusionListResponse Load(ExclusionType exclusionType, int sessionId);

        bool Save(ExclusionType exclusionType, IEnumerable<string> list);

        bool DeleteRange(ExclusionType exclusionType, IEnumerable<string> list);
    }
}

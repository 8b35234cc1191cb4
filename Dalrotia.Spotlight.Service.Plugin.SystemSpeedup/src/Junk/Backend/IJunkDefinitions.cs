using System.Collections.Generic;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Backend;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk.Backend
{
    public interface IJunkDefinitions
    {
        IReadOnlyList<JunkSearchRule> GetRules(int sessionId, string userSid);
    }
}

using System;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Interfaces
{
    public interface IRuleFactory
    {
        void InitSession(int sessionId);

        IRule Create(string line, Action<string, IRule> onGlobalExtensionRule, int lineNumber);
    }
}

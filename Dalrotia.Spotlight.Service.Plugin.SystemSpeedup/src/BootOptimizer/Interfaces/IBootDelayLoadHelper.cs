using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Interfaces
{
    public interface IBootDelayLoadHelper
    {
        List<(string, string)> GetDelayedItems(int sessionId);

        void StartItems(List<(string, string)> items);

        void StartItem(string fileName, string args);

        string GetCommandLine();
    }
}

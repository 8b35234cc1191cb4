using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Interfaces
{
    /// <summary>
    /// Receives what a junk scan finds and how far it has come.
    /// </summary>
    public interface IJunkScannerCallback
    {
        void OnItemFound(ResultItem item);

        void OnProgress(double progress, string location);
    }
}

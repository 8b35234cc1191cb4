/*
 * Lists the current GPU counter instances and creates a counter for one instance by counter name.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU.Usage
{
    public interface IGpuPerformanceCounterFactory
    {
        string[] GetInstanceNames();
        IGpuPerformanceCounter CreateCounter(string instanceName, string counterName);
    }
}

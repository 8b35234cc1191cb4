/*
 * One readable usage counter that is released when no longer needed.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU.Usage
{
    public interface IGpuPerformanceCounter
    {
        double GetValue();
        void Release();
    }
}

/*
 * Decides from a single GpuSample whether the GPU counts as idle.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.Miner.Control
{
    public interface IGpuStatus
    {
        bool IsIdle(GpuSample sample);
    }
}

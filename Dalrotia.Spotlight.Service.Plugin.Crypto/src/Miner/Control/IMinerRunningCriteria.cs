/*
 * Tests a single GpuSample against a yes-or-no criterion through Match.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.Miner.Control
{
    public interface IMinerRunningCriteria
    {
        bool Match(GpuSample sample);
    }
}

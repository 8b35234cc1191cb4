namespace Dalrotia.Spotlight.Service.Plugin.Crypto.Miner.Control
{
    /// <summary>
    /// One reading of the GPU that the miner's run decisions are taken on.
    /// </summary>
    public class GpuSample
    {
    }
}

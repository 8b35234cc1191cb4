using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU.Usage
{
    // By convention, the last entry specifies the count
    public enum GpuInstancePart
    {
        Pid = 1,
        LuidHighPart,
        LuidLowPart,
        GpuId,
        EngId,
        EngType,
        Last,
    }

    public interface IGpuInstanceParser
    {
        Maybe<string> GetPart(string gpuInstance, GpuInstancePart part);
    }
}

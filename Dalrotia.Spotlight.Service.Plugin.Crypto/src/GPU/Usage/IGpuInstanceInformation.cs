/*
 * Maps a GPU engine instance name to its process id and image path, or to None when the name
 * cannot be parsed.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU.Usage
{
    public struct GpuInstanceInformationData
    {
        public int Pid { get; set; }
        public string FileName { get; set; }
    }

    public interface IGpuInstanceInformation
    {
        Maybe<GpuInstanceInformationData> GetInformation(string gpuInstance);
    }
}

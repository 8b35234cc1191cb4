/*
 * Read-only description of a graphics adapter: its name and its numeric vendor and device ids.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU
{
    public interface IGpuAdapter
    {
        string Name { get; }
        int VendorId { get; }
        int DeviceId { get; }
    }
}

/*
 * Loads and unloads a native library for an application code and hands out delegates by type.
 */
namespace Dalrotia.Spotlight.Common.Utils.OptimizerNativeApi
{
    public interface INativeLibraryHelper
    {
        bool Load(int applicationId);
        bool Unload();
        T GetDelegate<T>();
        string FileName();
    }
}

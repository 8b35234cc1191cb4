/*
 * Looks up resources by key, either as strings or as a requested type.
 */
namespace Dalrotia.Spotlight.Core.Ui.Resources
{
    public interface IAppResources
    {
        string TryFind(string resourceKey);
        T TryFindOrDefault<T>(string resourceKey);
        string Find(string resourceKey);
    }
}

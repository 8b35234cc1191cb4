/*
 * Resolves an instance of a requested type T from a container.
 */
namespace Dalrotia.Spotlight.Common.Utils.Container
{
    public interface IContainerWrapper
    {
        T Resolve<T>();
    }
}

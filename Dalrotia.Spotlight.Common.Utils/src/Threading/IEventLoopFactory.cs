/*
 * Creates a named event loop; each loop it returns is disposable.
 */
namespace Dalrotia.Spotlight.Common.Utils.Threading
{
    public interface IEventLoopFactory
    {
        IEventLoop Create(string name);
    }
}

/*
 * Each Create call builds a new EventLoop, which starts its own named thread.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Threading
{
    [ExportEx(typeof(IEventLoopFactory))]
    public sealed class EventLoopFactory : IEventLoopFactory
    {
        public IEventLoop Create(string name)
        {
            return new EventLoop(name);
        }
    }
}

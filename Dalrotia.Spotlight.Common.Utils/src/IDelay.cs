using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Utils
{
    public interface IDelay
    {
        Task Delay(TimeSpan delay, CancellationToken cancellationToken);
    }
}

/*
 * Requests application shutdown, with an optional delay.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    public interface IAppShutdownService
    {
        void ShutdownAsync(TimeSpan? delay = null);
    }
}

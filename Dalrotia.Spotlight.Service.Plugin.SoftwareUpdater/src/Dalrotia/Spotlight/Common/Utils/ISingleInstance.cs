/*
 * Defines a disposable handle whose IsFirst flag tells its holder whether it came first.
 */
namespace Dalrotia.Spotlight.Common.Utils
{
    using System;

    interface ISingleInstance : IDisposable
    {
        bool IsFirst { get; }
    }
}

/*
 * Disposable single-instance handle whose IsFirst reports whether this holder came first.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils
{
    internal interface ISingleInstance : IDisposable
    {
        bool IsFirst { get; }
    }
}

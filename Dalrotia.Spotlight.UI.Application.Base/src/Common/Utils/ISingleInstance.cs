/*
 * Declares a disposable handle that reports whether it was first.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils
{
    interface ISingleInstance : IDisposable
    {
        bool IsFirst { get; }
    }
}

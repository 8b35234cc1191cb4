/*
 * Disposable handle whose IsFirst property tells whether this instance came first.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils
{
    internal interface ISingleInstance : IDisposable
    {
        bool IsFirst { get; }
    }
}

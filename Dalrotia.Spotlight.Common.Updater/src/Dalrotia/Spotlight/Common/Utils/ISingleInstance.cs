/*
 * A disposable handle whose IsFirst flag is read by the code that holds it.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils;

internal interface ISingleInstance : IDisposable
{
    bool IsFirst { get; }
}

/*
 * Hands out a TimeSpan on each GetNext call.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.Timer
{
    public interface IRandomTimeSpan
    {
        TimeSpan GetNext();
    }
}

using System;

namespace Dalrotia.Spotlight.Common.Utils
{
    public interface IThread
    {
        void Sleep(TimeSpan timeout);
    }
}

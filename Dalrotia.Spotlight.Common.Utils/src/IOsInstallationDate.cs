using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// When Windows was installed, None when Windows does not say.
    /// </summary>
    public interface IOsInstallationDate
    {
        Maybe<DateTime> Value { get; }
    }
}

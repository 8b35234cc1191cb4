using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Windows keeps its installation time as seconds since 1970 (UTC) in InstallDate.
    /// </summary>
    [ExportEx(typeof(IOsInstallationDate))]
    public class OsInstallationDate : IOsInstallationDate
    {
        private const string CurrentVersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        private readonly IRegistry _registry;

        public OsInstallationDate(IRegistry registry)
        {
            _registry = registry;
        }

        public Maybe<DateTime> Value
        {
            get
            {
                var installDate = _registry.GetValue(CurrentVersionKey, "InstallDate", null);
                return installDate is int seconds && seconds > 0
                    ? DateUtils.FromUnixTimeSeconds((uint)seconds)
                    : Maybe<DateTime>.None;
            }
        }
    }
}

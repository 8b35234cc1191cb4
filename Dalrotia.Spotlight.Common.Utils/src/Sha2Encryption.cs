using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Windows 8 and later verify SHA-2 signatures; earlier Windows only with the SHA-2 code
    /// signing update (KB4474419) installed.
    /// </summary>
    [ExportEx(typeof(ISha2Encryption))]
    public class Sha2Encryption : ISha2Encryption
    {
        private const string PackagesKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\Packages";

        private static readonly Version Windows8 = new Version(6, 2);

        private readonly IEnvironment _environment;
        private readonly IRegistry _registry;

        public Sha2Encryption(IEnvironment environment, IRegistry registry)
        {
            _environment = environment;
            _registry = registry;
        }

        public bool IsSupported()
        {
            return _environment.OsVersion.Version >= Windows8
                   || _registry.GetSubKeyNames(null, PackagesKey)
                       .Any(package => package.StartsWith("Package_for_KB4474419", StringComparison.OrdinalIgnoreCase));
        }
    }
}

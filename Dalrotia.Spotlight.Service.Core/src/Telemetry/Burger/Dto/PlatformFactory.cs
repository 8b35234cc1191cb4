/*
 * Describes the operating system for the platform section. It always reports Windows, with
 * version, build, update revision and architecture taken from the environment.
 */
using System.Globalization;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto
{
    [ExportEx(typeof(IPlatformFactory))]
    internal class PlatformFactory : IPlatformFactory
    {
        private readonly IEnvironment _environment;

        public PlatformFactory(IEnvironment environment)
        {
            _environment = environment;
        }

        public Platform Create()
        {
            // OsVersion is read once, so version and build come from the same value.
            var environment = _environment.OsVersion;
            // Version 10.0.19045 gives "10.0" as the version and "19045" as the build.
            return new Platform
            {
                OperatingSystemId = OperatingSystem.Windows,
                MajorMinorVersion = environment.Version.ToString(2),
                BuildVersion = environment.Version.Build.ToString(CultureInfo.InvariantCulture),
                UpdateBuildRevision = _environment.UpdateBuildRevision,
                Architecture = GetArchitecture()
            };
        }

        /// <summary>
        /// Platforms other than ARM64, x64 and x86 map to null, which leaves architecture out of
        /// the JSON.
        /// </summary>
        private Architecture? GetArchitecture()
        {
            switch (_environment.OsPlatform)
            {
                case OperatingSystemPlatform.Arm64:
                    return Architecture.ARM64;
                case OperatingSystemPlatform.X64:
                    return Architecture.X64;
                case OperatingSystemPlatform.X86:
                    return Architecture.X86;
                default:
                    return null;
            }
        }
    }
}

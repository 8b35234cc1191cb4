using System.Diagnostics;
using System.Reflection;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    [ExportEx(typeof(ISpotlightVersion))]
    internal sealed class SpotlightVersion : ISpotlightVersion
    {
        private readonly FileVersionInfo _versionInfo;

        public SpotlightVersion()
        {
            // Reads the file-version resource of this assembly's file, not the AssemblyVersion
            // attribute.
            _versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
        }

        private int Major => _versionInfo.FileMajorPart;

        private int Minor => _versionInfo.FileMinorPart;

        private int Build => _versionInfo.FileBuildPart;

        public string ToFullVersion()
        {
            // This is different from the current version of Assembly.Version which
            // extrapolates from the app manifest and defaults the build version to be
            // a time stamp for AutoIncrement assemblies. While that process is useful
            // for versioning, it makes our build system think that e.g. 6.4.0.{time} is a
            // new build when all binary changes are baked in.
            // Thus, it is easier to get the desired version from an assembly's spare identifier
            // When the assembly is built, we have the ability to overide the AssemblyVersion field
            // which (was) set to '*'
            return _versionInfo.FileVersion;
        }

        public override string ToString()
        {
            return $"{Major}.{Minor}.{Build}";
        }
    }
}

using System;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// The process's view of the machine and of its own start, behind an interface so it can be
    /// replaced in tests.
    /// </summary>
    public interface IEnvironment
    {
        string GetFolderPath(Environment.SpecialFolder folder);

        string GetWindowsFolder();

        string GetEnvironmentVariable(string variable);

        string[] GetCommandLineArgs();

        OperatingSystem OsVersion { get; }

        OperatingSystemPlatform OsPlatform { get; }

        /// <summary>
        /// The Windows update build revision (UBR); null when it is not recorded.
        /// </summary>
        int? UpdateBuildRevision { get; }

        bool Is64BitOperatingSystem { get; }

        bool UserInteractive { get; }
    }
}

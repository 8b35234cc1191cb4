using System;
using System.Runtime.InteropServices;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    [ExportEx(typeof(IEnvironment))]
    public class EnvironmentWrapper : IEnvironment
    {
        private const string CurrentVersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public string GetFolderPath(Environment.SpecialFolder folder) => Environment.GetFolderPath(folder);

        public string GetWindowsFolder() => Environment.GetFolderPath(Environment.SpecialFolder.Windows);

        public string GetEnvironmentVariable(string variable) => Environment.GetEnvironmentVariable(variable);

        public string[] GetCommandLineArgs() => Environment.GetCommandLineArgs();

        public OperatingSystem OsVersion => Environment.OSVersion;

        public OperatingSystemPlatform OsPlatform
        {
            get
            {
                switch (RuntimeInformation.OSArchitecture)
                {
                    case Architecture.X86:
                        return OperatingSystemPlatform.X86;
                    case Architecture.X64:
                        return OperatingSystemPlatform.X64;
                    case Architecture.Arm64:
                        return OperatingSystemPlatform.Arm64;
                    default:
                        return OperatingSystemPlatform.Unknown;
                }
            }
        }

        public int? UpdateBuildRevision => Microsoft.Win32.Registry.GetValue(CurrentVersionKey, "UBR", null) as int?;

        public bool Is64BitOperatingSystem => Environment.Is64BitOperatingSystem;

        public bool UserInteractive => Environment.UserInteractive;
    }
}

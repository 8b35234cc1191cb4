using System;
using System.Runtime.InteropServices;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Uptime from the system tick count; the OS type from the product type that Windows reports
    /// for its version.
    /// </summary>
    [ExportEx(typeof(IWindowsInfo))]
    public class WindowsInfo : IWindowsInfo
    {
        public TimeSpan Uptime => TimeSpan.FromMilliseconds(NativeMethods.GetTickCount64());

        public WindowsOsType OsType
        {
            get
            {
                var versionInfo = new NativeMethods.OsVersionInfoEx { OsVersionInfoSize = Marshal.SizeOf(typeof(NativeMethods.OsVersionInfoEx)) };
                if (NativeMethods.RtlGetVersion(ref versionInfo) != 0)
                {
                    return WindowsOsType.Unknown;
                }

                switch (versionInfo.ProductType)
                {
                    case NativeMethods.VerNtWorkstation:
                        return WindowsOsType.Workstation;
                    case NativeMethods.VerNtDomainController:
                        return WindowsOsType.DomainController;
                    case NativeMethods.VerNtServer:
                        return WindowsOsType.Server;
                    default:
                        return WindowsOsType.Unknown;
                }
            }
        }

        private static class NativeMethods
        {
            public const byte VerNtWorkstation = 1;
            public const byte VerNtDomainController = 2;
            public const byte VerNtServer = 3;

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct OsVersionInfoEx
            {
                public int OsVersionInfoSize;
                public int MajorVersion;
                public int MinorVersion;
                public int BuildNumber;
                public int PlatformId;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string CsdVersion;
                public ushort ServicePackMajor;
                public ushort ServicePackMinor;
                public ushort SuiteMask;
                public byte ProductType;
                public byte Reserved;
            }

            [DllImport("kernel32.dll")]
            public static extern ulong GetTickCount64();

            [DllImport("ntdll.dll")]
            public static extern int RtlGetVersion(ref OsVersionInfoEx versionInfo);
        }
    }
}

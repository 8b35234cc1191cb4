using System;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// The service control manager API (advapi32.dll): service handles and the configuration that
    /// ServiceController does not reach (start type, delayed auto-start, failure actions).
    /// </summary>
    public static class ScManager
    {
        public const uint SERVICE_NO_CHANGE = 0xffffffff;
        public const int ERROR_INSUFFICIENT_BUFFER = 122;
        public const uint SERVICE_CONFIG_FAILURE_ACTIONS = 2;

        public const int SC_ACTION_NONE = 0;
        public const int SC_ACTION_RESTART = 1;
        public const int SC_ACTION_REBOOT = 2;
        public const int SC_ACTION_RUN_COMMAND = 3;

        public static class ServiceAccesses
        {
            public const uint SERVICE_QUERY_CONFIG = 0x0001;
            public const uint SERVICE_CHANGE_CONFIG = 0x0002;
            public const uint SERVICE_START = 0x0010;
        }

        public static class ServiceConfig2
        {
            public const uint SERVICE_CONFIG_DESCRIPTION = 1;
            public const uint SERVICE_CONFIG_FAILURE_ACTIONS = 2;
            public const uint SERVICE_CONFIG_DELAYED_AUTO_START_INFO = 3;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ScAction
        {
            public int Type;
            public uint Delay;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct ServiceFailureActions
        {
            public int dwResetPeriod;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpRebootMsg;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpCommand;
            public int cActions;
            public IntPtr lpsaActions;
        }

        /// <summary>
        /// QUERY_SERVICE_CONFIG; a class so that Marshal.PtrToStructure can fill an instance.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class ServiceConfig
        {
            public uint dwServiceType;
            public uint dwStartType;
            public uint dwErrorControl;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpBinaryPathName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpLoadOrderGroup;
            public uint dwTagId;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpDependencies;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpServiceStartName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpDisplayName;
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenSCManager(string machineName, string databaseName, uint dwAccess);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseServiceHandle(IntPtr hSCObject);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ChangeServiceConfig(
            IntPtr hService,
            uint nServiceType,
            uint nStartType,
            uint nErrorControl,
            string lpBinaryPathName,
            string lpLoadOrderGroup,
            IntPtr lpdwTagId,
            string lpDependencies,
            string lpServiceStartName,
            string lpPassword,
            string lpDisplayName);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ChangeServiceConfig2(IntPtr hService, uint dwInfoLevel, IntPtr lpInfo);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool QueryServiceConfig(IntPtr hService, IntPtr lpServiceConfig, int cbBufSize, out int pcbBytesNeeded);
    }
}

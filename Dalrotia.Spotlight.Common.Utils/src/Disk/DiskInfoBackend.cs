using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Dalrotia.Spotlight.Common.Interface.Backends;
using DryIocAttributes;
using Microsoft.Win32.SafeHandles;

namespace Dalrotia.Spotlight.Common.Utils.Disk
{
    /// <summary>
    /// A drive is an SSD when the storage device behind its volume reports no seek penalty; page
    /// file drives are those of the paging files Windows lists as in use.
    /// </summary>
    [ExportEx(typeof(IDiskInfoBackend))]
    public class DiskInfoBackend : IDiskInfoBackend
    {
        private const string MemoryManagementKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management";

        private readonly IRegistry _registry;

        public DiskInfoBackend(IRegistry registry)
        {
            _registry = registry;
        }

        public bool IsSsd(char driveLetter)
        {
            using (var volume = NativeMethods.CreateFile($@"\\.\{driveLetter}:", 0, NativeMethods.FileShareRead | NativeMethods.FileShareWrite,
                       IntPtr.Zero, NativeMethods.OpenExisting, 0, IntPtr.Zero))
            {
                if (volume.IsInvalid)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                var query = new NativeMethods.StoragePropertyQuery
                {
                    PropertyId = NativeMethods.StorageDeviceSeekPenaltyProperty,
                    QueryType = NativeMethods.PropertyStandardQuery
                };

                if (!NativeMethods.DeviceIoControl(volume, NativeMethods.IoctlStorageQueryProperty, ref query, (uint)Marshal.SizeOf(query),
                        out var seekPenalty, (uint)Marshal.SizeOf(typeof(NativeMethods.DeviceSeekPenaltyDescriptor)), out _, IntPtr.Zero))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                return !seekPenalty.IncursSeekPenalty;
            }
        }

        public IEnumerable<string> SelectUniqueDrives(List<string> files)
        {
            return files.Select(Path.GetPathRoot)
                .Where(root => !string.IsNullOrEmpty(root))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        public IEnumerable<char> SelectUniqueSSDDrives(List<string> files)
        {
            return SelectUniqueDrives(files)
                .Select(root => char.ToUpperInvariant(root[0]))
                .Distinct()
                .Where(IsSsd)
                .ToList();
        }

        public IEnumerable<char> SelectPageFileDrives()
        {
            // Entries read like "\??\C:\pagefile.sys".
            var pageFiles = _registry.GetValue(MemoryManagementKey, "ExistingPageFiles", null) as string[] ?? new string[0];
            return pageFiles
                .Select(pageFile => pageFile.StartsWith(@"\??\", StringComparison.Ordinal) ? pageFile.Substring(4) : pageFile)
                .Where(pageFile => pageFile.Length > 1 && pageFile[1] == ':')
                .Select(pageFile => char.ToUpperInvariant(pageFile[0]))
                .Distinct()
                .ToList();
        }

        private static class NativeMethods
        {
            public const uint IoctlStorageQueryProperty = 0x002D1400;
            public const int StorageDeviceSeekPenaltyProperty = 7;
            public const int PropertyStandardQuery = 0;
            public const uint FileShareRead = 1;
            public const uint FileShareWrite = 2;
            public const uint OpenExisting = 3;

            [StructLayout(LayoutKind.Sequential)]
            public struct StoragePropertyQuery
            {
                public int PropertyId;
                public int QueryType;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
                public byte[] AdditionalParameters;
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct DeviceSeekPenaltyDescriptor
            {
                public uint Version;
                public uint Size;
                [MarshalAs(UnmanagedType.U1)]
                public bool IncursSeekPenalty;
            }

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes,
                uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool DeviceIoControl(SafeFileHandle device, uint ioControlCode, ref StoragePropertyQuery inBuffer, uint inBufferSize,
                out DeviceSeekPenaltyDescriptor outBuffer, uint outBufferSize, out uint bytesReturned, IntPtr overlapped);
        }
    }
}
